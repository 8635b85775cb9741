// Stand-in for TouchScript's MetaGesture and MetaGestureEventArgs: a gesture that reports each
// touch it gets as it begins, ends or is cancelled (sender: the gesture), with ActiveTouches
// current at that moment (a new touch is already in it at TouchBegan; an ended or cancelled one
// already out of it). Touches are given to it by the input source (Win8TouchInput).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
	public class MetaGestureEventArgs : EventArgs
	{
		public MetaGestureEventArgs(ITouch touch)
		{
			Touch = touch;
		}

		public ITouch Touch { get; private set; }
	}

	public class MetaGesture : MonoBehaviour
	{
		public event EventHandler<MetaGestureEventArgs> TouchBegan;
		public event EventHandler<MetaGestureEventArgs> TouchEnded;
		public event EventHandler<MetaGestureEventArgs> TouchCancelled;

		[NonSerialized] List<ITouch> activeTouches;

		// The touches this gesture has now (a copy)
		public IList<ITouch> ActiveTouches
		{
			get { return (activeTouches != null) ? new List<ITouch>(activeTouches) : new List<ITouch>(); }
		}

		protected void OnDisable()
		{
			// A disabled gesture lets go of its touches (and gets no more until enabled)
			if (activeTouches != null)
			{
				activeTouches.Clear();
			}
		}

		internal void BeginTouch(ITouch touch)
		{
			if (activeTouches == null)
			{
				activeTouches = new List<ITouch>();
			}
			if (activeTouches.Contains(touch))
			{
				return;
			}
			activeTouches.Add(touch);
			if (TouchBegan != null)
			{
				TouchBegan(this, new MetaGestureEventArgs(touch));
			}
		}

		internal void EndTouch(ITouch touch, bool cancelled)
		{
			if (activeTouches == null || !activeTouches.Remove(touch))
			{
				return;
			}
			EventHandler<MetaGestureEventArgs> handler = cancelled ? TouchCancelled : TouchEnded;
			if (handler != null)
			{
				handler(this, new MetaGestureEventArgs(touch));
			}
		}
	}
}
