// Stand-in for NGUI's UIPlayTween: plays the tweens of one group on a target (and its children)
// together and executes onFinished once all of them have finished. Play works while this
// component is disabled (the game's menus add it disabled): completion is tracked through each
// tween's onFinished, not in an Update of this component.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public bool includeChildren = false;
	public bool resetIfDisabled = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized] List<UITweener> mPending;
	[NonSerialized] bool mWaiting;
	[NonSerialized] int mPlayCount;

	// Plays the target's tweens of this group (its children's too with includeChildren, inactive
	// ones included). onFinished is executed when the ones that can run (active in the hierarchy)
	// have finished, at once when there are none: an inactive tween gets no frames and would
	// otherwise hold the others up until it is activated.
	public void Play(bool forward)
	{
		GameObject go = (tweenTarget != null) ? tweenTarget : gameObject;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();

		int playId = ++mPlayCount;
		if (mPending == null)
		{
			mPending = new List<UITweener>();
		}
		mPending.Clear();
		mWaiting = true;

		// Gather and listen first: a tween without delay or duration finishes inside its Play
		List<UITweener> toPlay = new List<UITweener>();
		for (int i = 0; i < tweens.Length; i++)
		{
			UITweener tw = tweens[i];
			if (tw == null || tw.tweenGroup != tweenGroup)
			{
				continue;
			}
			toPlay.Add(tw);
			if (tw.gameObject.activeInHierarchy)
			{
				mPending.Add(tw);
				EventDelegate.Add(tw.onFinished, OnTweenFinished);
			}
		}

		for (int i = 0; i < toPlay.Count; i++)
		{
			UITweener tw = toPlay[i];
			if (resetIfDisabled && !tw.enabled)
			{
				tw.ResetToBeginning();
			}
			tw.Play(forward);
		}

		if (playId == mPlayCount && mWaiting && mPending.Count == 0)
		{
			Finish();
		}
	}

	void OnTweenFinished()
	{
		UITweener tw = UITweener.current;
		if (tw == null)
		{
			return;
		}
		EventDelegate.Remove(tw.onFinished, OnTweenFinished);
		if (!mWaiting || mPending == null || !mPending.Remove(tw))
		{
			return;
		}
		if (mPending.Count == 0)
		{
			Finish();
		}
	}

	void Finish()
	{
		mWaiting = false;
		EventDelegate.Execute(onFinished);
	}
}
