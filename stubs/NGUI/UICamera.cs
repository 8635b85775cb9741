// Stand-in for NGUI's UICamera: the UI's event system. It keeps the selected object, the control
// scheme in use and the hover/select events; the use* switches turn its input off (the game's
// menus do while they transition). Pointer input comes from the host through Click (below), which
// is the stand-in's, not NGUI's: NGUI raycasts the mouse and touches itself.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller,
	}

	public delegate void BoolDelegate(GameObject go, bool state);

	public static ControlScheme currentScheme = ControlScheme.Mouse;

	// The object that receives events that hit nothing
	public static GameObject fallThrough;

	public static BoolDelegate onSelect;
	public static BoolDelegate onHover;

	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;

	static GameObject mSelected;
	static GameObject mHovered;
	static bool mChangingSelection;
	static bool mHasNextSelection;
	static GameObject mNextSelection;

	// Setting a different object sends OnSelect(false) to the old one and OnSelect(true) to the new
	// one (then raises onSelect for each). A change asked for while these run (a handler that
	// redirects the selection) is applied right after them.
	public static GameObject selectedObject
	{
		get
		{
			return (mSelected != null) ? mSelected : null;
		}
		set
		{
			if (mChangingSelection)
			{
				mNextSelection = value;
				mHasNextSelection = true;
				return;
			}

			mChangingSelection = true;
			try
			{
				GameObject next = value;
				for (int guard = 0; guard < 32; guard++)
				{
					GameObject old = selectedObject;
					if (old != next)
					{
						mSelected = next;
						Notify(old, "OnSelect", false, onSelect);
						Notify(next, "OnSelect", true, onSelect);
					}
					if (!mHasNextSelection)
					{
						break;
					}
					next = mNextSelection;
					mNextSelection = null;
					mHasNextSelection = false;
				}
			}
			finally
			{
				mChangingSelection = false;
				mNextSelection = null;
				mHasNextSelection = false;
			}
		}
	}

	// HOST API (the stand-in's, not NGUI's): the mouse pointer moves onto go and clicks it. Only
	// when the scene's UICamera (an enabled one on an active object) has useMouse on and go is active
	// in the hierarchy; otherwise nothing happens, as in NGUI while a menu has its input off.
	// The previously hovered object is un-hovered (OnHover false, onHover), go is hovered (OnHover
	// true, onHover), pressed (OnPress true; a press selects it), released (OnPress false) and
	// clicked (OnClick). Returns whether the click happened.
	public static bool Click(GameObject go)
	{
		UICamera cam = FindSceneCamera();
		if (cam == null || !cam.useMouse || go == null || !go.activeInHierarchy)
		{
			return false;
		}

		currentScheme = ControlScheme.Mouse;
		SetHovered(go);

		currentScheme = ControlScheme.Mouse;
		go.SendMessage("OnPress", true);
		selectedObject = go;
		go.SendMessage("OnPress", false);
		go.SendMessage("OnClick");
		return true;
	}

	static void SetHovered(GameObject go)
	{
		GameObject old = (mHovered != null) ? mHovered : null;
		if (old == go)
		{
			return;
		}
		mHovered = go;
		Notify(old, "OnHover", false, onHover);
		Notify(go, "OnHover", true, onHover);
	}

	// Sends the message to the object, then raises the event for it
	static void Notify(GameObject go, string message, bool state, BoolDelegate handlers)
	{
		if (go != null)
		{
			go.SendMessage(message, state);
			if (handlers != null)
			{
				handlers(go, state);
			}
		}
	}

	static UICamera FindSceneCamera()
	{
		UICamera[] cameras = FindObjectsOfType<UICamera>();
		for (int i = 0; i < cameras.Length; i++)
		{
			UICamera cam = cameras[i];
			if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
			{
				return cam;
			}
		}
		return null;
	}
}
