// Stand-in for NGUI's UITweener: the base of the tweens. A tween runs while it is enabled, on
// unscaled time (the game sets Time.timeScale to 0 while paused): it waits its delay, then moves
// its factor from 0 to 1 (or 1 to 0 when played in reverse) over its duration, sampling its value
// every frame; at the end it disables itself and executes onFinished. Easing is linear.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	// The tween whose onFinished is executing (as NGUI's UITweener.current)
	internal static UITweener current;

	[NonSerialized] bool mStarted;
	[NonSerialized] bool mReverse;
	[NonSerialized] float mFactor;
	[NonSerialized] float mDelayLeft;
	[NonSerialized] bool mSkipFrame;
	[NonSerialized] float mPlayTime;

	// Enables the tween and starts it from the beginning of the given direction.
	public void Play(bool forward)
	{
		mReverse = !forward;
		// This stub restarts from the start of the direction. NGUI's Play keeps the current factor
		// and only sets the direction.
		mFactor = forward ? 0f : 1f;
		mStarted = true;
		mDelayLeft = delay;
		// The frame of the call does not count towards the tween (it may already be past this
		// tween's Update, or not)
		mSkipFrame = true;
		mPlayTime = Time.unscaledTime;
		enabled = true;
		Sample(mFactor, false);
		if (delay <= 0f && duration <= 0f)
		{
			Advance(0f);
		}
	}

	// Puts the tween back at the start of its direction and samples it there.
	public void ResetToBeginning()
	{
		mStarted = false;
		mSkipFrame = false;
		mFactor = mReverse ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected void Update()
	{
		if (mSkipFrame)
		{
			mSkipFrame = false;
			if (Time.unscaledTime == mPlayTime)
			{
				return;
			}
		}
		if (!mStarted)
		{
			// Enabled without Play: runs from where it is, after its delay
			mStarted = true;
			mDelayLeft = delay;
		}
		Advance(Time.unscaledDeltaTime);
	}

	protected void OnDisable()
	{
		mStarted = false;
		mSkipFrame = false;
	}

	void Advance(float deltaTime)
	{
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= deltaTime;
			if (mDelayLeft > 0f)
			{
				return;
			}
			deltaTime = -mDelayLeft;
			mDelayLeft = 0f;
		}

		bool finished;
		if (duration <= 0f)
		{
			mFactor = mReverse ? 0f : 1f;
			finished = true;
		}
		else
		{
			mFactor += (mReverse ? -deltaTime : deltaTime) / duration;
			finished = mReverse ? (mFactor <= 0f) : (mFactor >= 1f);
			mFactor = Mathf.Clamp01(mFactor);
		}

		Sample(mFactor, finished);
		if (finished)
		{
			enabled = false;
			UITweener before = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = before;
		}
	}

	void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	// Applies the tweened value for the factor (0..1).
	protected abstract void OnUpdate(float factor, bool isFinished);
}
