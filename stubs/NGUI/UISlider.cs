// Stand-in for NGUI's UISlider: a value from 0 to 1 set by dragging (the host sets it); setting a
// new value executes onChange.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	[SerializeField] protected float mValue = 1f;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v)
			{
				return;
			}
			mValue = v;
			ForceUpdate();
			EventDelegate.Execute(onChange);
		}
	}

	// NGUI redraws the foreground and thumb for the value here. Nothing is drawn in the stand-in,
	// so all there is to bring up to date is the value itself (kept in range).
	public void ForceUpdate()
	{
		mValue = Mathf.Clamp01(mValue);
	}
}
