// Stand-in for NGUI's UIPanel: the container that draws the widgets under it, with an alpha
// that applies to all of them.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
