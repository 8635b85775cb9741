// Stand-in for TouchScript's Win8TouchInput: the input source that turns the screen's touches into
// TouchScript touches. Here the touches come from the host through TouchDown and TouchUp (below),
// which are the stand-in's HOST API, not TouchScript's (TouchScript reads Windows' touch messages).
// Each reported touch is delivered at once, from the call (not queued for the next frame): it
// becomes an ITouch tagged "Touch" on the scene's FullscreenLayer and is given to every enabled
// MetaGesture on an active object. When the input source is disabled its touches are cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Layers;

namespace TouchScript.InputSources
{
	public class Win8TouchInput : MonoBehaviour
	{
		const string TouchTag = "Touch";

		[NonSerialized] Dictionary<int, TouchPoint> touches;

		// HOST API: finger id touches the screen at position (pixels, origin bottom left). Returns
		// false (and does nothing) when no enabled Win8TouchInput or FullscreenLayer is in the scene or
		// the finger is already down.
		public static bool TouchDown(int id, Vector2 position)
		{
			Win8TouchInput input = FindEnabled<Win8TouchInput>();
			FullscreenLayer layer = FindEnabled<FullscreenLayer>();
			if (input == null || layer == null || FindOwner(id) != null)
			{
				return false;
			}

			if (input.touches == null)
			{
				input.touches = new Dictionary<int, TouchPoint>();
			}
			TouchPoint touch = new TouchPoint(id, position, new Tags(TouchTag), layer);
			input.touches[id] = touch;

			MetaGesture[] gestures = FindObjectsOfType<MetaGesture>();
			for (int i = 0; i < gestures.Length; i++)
			{
				if (gestures[i] != null && gestures[i].enabled)
				{
					gestures[i].BeginTouch(touch);
				}
			}
			return true;
		}

		// HOST API: finger id leaves the screen. Returns false when that finger is not down.
		public static bool TouchUp(int id)
		{
			Win8TouchInput input = FindOwner(id);
			if (input == null)
			{
				return false;
			}
			TouchPoint touch = input.touches[id];
			input.touches.Remove(id);
			EndEverywhere(touch, false);
			return true;
		}

		protected void OnDisable()
		{
			if (touches == null || touches.Count == 0)
			{
				return;
			}
			List<TouchPoint> cancelled = new List<TouchPoint>(touches.Values);
			touches.Clear();
			for (int i = 0; i < cancelled.Count; i++)
			{
				EndEverywhere(cancelled[i], true);
			}
		}

		static void EndEverywhere(TouchPoint touch, bool cancelled)
		{
			MetaGesture[] gestures = FindObjectsOfType<MetaGesture>();
			for (int i = 0; i < gestures.Length; i++)
			{
				if (gestures[i] != null)
				{
					gestures[i].EndTouch(touch, cancelled);
				}
			}
		}

		static Win8TouchInput FindOwner(int id)
		{
			Win8TouchInput[] inputs = FindObjectsOfType<Win8TouchInput>();
			for (int i = 0; i < inputs.Length; i++)
			{
				Win8TouchInput input = inputs[i];
				if (input != null && input.touches != null && input.touches.ContainsKey(id))
				{
					return input;
				}
			}
			return null;
		}

		static T FindEnabled<T>() where T : Behaviour
		{
			T[] found = FindObjectsOfType<T>();
			for (int i = 0; i < found.Length; i++)
			{
				if (found[i] != null && found[i].enabled && found[i].gameObject.activeInHierarchy)
				{
					return found[i];
				}
			}
			return null;
		}
	}
}
