// Stand-in for NGUI's UIRect: the base of widgets and panels, with the left and right anchor points
// the game sets on its leaderboard rows. Nothing lays widgets out here, so the anchors keep nothing.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public void Set(Transform target, float relative, float absolute)
		{
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
}
