// Stand-in for TouchScript's TouchLayer and FullscreenLayer: the layers that touches are hit
// against. The fullscreen layer takes every touch, wherever it is on the screen.
using UnityEngine;

namespace TouchScript.Layers
{
	public abstract class TouchLayer : MonoBehaviour
	{
	}

	public class FullscreenLayer : TouchLayer
	{
	}
}
