// Stand-in for NGUI's UIRect: the base of widgets and panels, with the anchor points a widget
// can be attached by (the game sets the left and right ones of its leaderboard rows).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		// Anchors to target: relative is the fraction of the target's extent (0 = left/bottom,
		// 1 = right/top), absolute the offset in pixels from there (rounded as NGUI does).
		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = (int)Math.Floor(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }
}
