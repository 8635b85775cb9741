/*
 * Holds mesh frames and an output MeshFilter; its object needs a MeshFilter.
 */
using System;

using UnityEngine;

using Random = UnityEngine.Random;

[RequireComponent(typeof(MeshFilter))]
public class GameCharacterFrames : MonoBehaviour {
	public Mesh[] frames;

	public MeshFilter output;


}
