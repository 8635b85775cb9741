// Stand-in for NGUI's UIButton (with its UIButtonColor part): executes onClick when clicked, and
// colours its tween target's widget for its state (normal, hovered, pressed) as the pointer or the
// controller selection moves over it. Colours change at once (NGUI fades them over 0.2 s).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	enum State
	{
		Normal,
		Hover,
		Pressed,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[NonSerialized] bool mInitDone;
	[NonSerialized] Color mDefaultColor;
	[NonSerialized] UIWidget mWidget;
	[NonSerialized] State mState;
	[NonSerialized] bool mHovered;

	// The colour of the normal state; NGUI takes it from the target widget at start
	public Color defaultColor
	{
		set
		{
			Init();
			mDefaultColor = value;
			ApplyState();
		}
	}

	void Init()
	{
		if (mInitDone)
		{
			return;
		}
		mInitDone = true;
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		mWidget = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = (mWidget != null) ? mWidget.color : Color.white;
	}

	protected void Awake()
	{
		Init();
	}

	protected void OnDisable()
	{
		if (mInitDone)
		{
			mHovered = false;
			SetState(State.Normal);
		}
	}

	void SetState(State state)
	{
		Init();
		if (mState != state)
		{
			mState = state;
			ApplyState();
		}
	}

	void ApplyState()
	{
		if (mWidget == null)
		{
			return;
		}
		switch (mState)
		{
			case State.Hover:
				mWidget.color = hover;
				break;
			case State.Pressed:
				mWidget.color = pressed;
				break;
			default:
				mWidget.color = mDefaultColor;
				break;
		}
	}

	// Messages sent by UICamera (and by the game's menus)

	protected void OnHover(bool isOver)
	{
		if (!enabled)
		{
			return;
		}
		mHovered = isOver;
		SetState(isOver ? State.Hover : State.Normal);
	}

	protected void OnPress(bool isPressed)
	{
		if (!enabled)
		{
			return;
		}
		SetState(isPressed ? State.Pressed : (mHovered ? State.Hover : State.Normal));
	}

	protected void OnSelect(bool isSelected)
	{
		// A controller's selection shows as hovering
		if (enabled && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller))
		{
			OnHover(isSelected);
		}
	}

	protected void OnClick()
	{
		if (enabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}
