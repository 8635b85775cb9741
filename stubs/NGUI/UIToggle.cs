// Stand-in for NGUI's UIToggle: an on/off switch (a checkbox, or a radio button when it has a
// non-zero group). Setting a new value executes onChange; turning one on turns off the other
// enabled toggles of its group (each executing its own onChange). A click turns a grouped toggle
// on and flips an ungrouped one. Unlike NGUI, the initial value (startsActive) is taken without
// executing onChange when the toggle starts.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[NonSerialized] bool mInitDone;
	[NonSerialized] bool mIsActive;

	public bool value
	{
		get
		{
			Init();
			return mIsActive;
		}
		set
		{
			// A radio button is only turned off by another of its group
			if (group == 0 || value)
			{
				Set(value);
			}
		}
	}

	void Init()
	{
		if (mInitDone)
		{
			return;
		}
		mInitDone = true;
		mIsActive = startsActive;
		if (activeSprite != null)
		{
			activeSprite.alpha = mIsActive ? 1f : 0f;
		}
	}

	protected void Awake()
	{
		Init();
	}

	void Set(bool state)
	{
		Init();
		if (mIsActive == state)
		{
			return;
		}

		if (state && group != 0)
		{
			UIToggle[] toggles = FindObjectsOfType<UIToggle>();
			for (int i = 0; i < toggles.Length; i++)
			{
				UIToggle other = toggles[i];
				if (other != null && other != this && other.enabled && other.group == group && other.value)
				{
					other.Set(false);
				}
			}
		}

		mIsActive = state;
		if (activeSprite != null)
		{
			activeSprite.alpha = state ? 1f : 0f;
		}
		// NGUI sets UIToggle.current while onChange runs; this stub sets nothing.
		EventDelegate.Execute(onChange);
	}

	protected void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}
}
