// Stand-in for NGUI's UIScrollView: a view whose content is dragged (scrolled) by moving the
// view's transform. Nothing is dragged here; the view can be put back at its start.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	[NonSerialized] bool mHasStart;
	[NonSerialized] Vector3 mStartPosition;

	protected void Awake()
	{
		RememberStart();
	}

	void RememberStart()
	{
		if (!mHasStart)
		{
			mHasStart = true;
			mStartPosition = transform.localPosition;
		}
	}

	// The content changed size. NGUI drops its cached content bounds here (they limit dragging and
	// drive the scroll bars); the stand-in neither drags nor caches bounds, so nothing is stale.
	public void InvalidateBounds()
	{
	}

	// Scrolls back to the start (top) of the content.
	public void ResetPosition()
	{
		InvalidateBounds();
		RememberStart();
		// NGUI aligns by content bounds; this restores the first position.
		transform.localPosition = mStartPosition;
	}
}
