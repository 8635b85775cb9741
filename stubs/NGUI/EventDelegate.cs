// Stand-in for NGUI's EventDelegate: a serializable reference to a void() method, either a
// callback given in code or a (MonoBehaviour target, method name) pair as NGUI's inspector stores
// it. Lists of them are the onClick / onChange / onFinished events of the widgets.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	// Runtime only: the resolved callback (not cloned; re-resolved by name after Instantiate) and
	// a callback whose target is no MonoBehaviour (a lambda or a static method), kept as given.
	[NonSerialized] Callback mCachedCallback;
	[NonSerialized] Callback mRawCallback;

	public EventDelegate(Callback call)
	{
		Set(call);
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	void Set(Callback call)
	{
		mTarget = null;
		mMethodName = null;
		mCachedCallback = null;
		mRawCallback = null;
		if (call == null)
		{
			return;
		}

		MonoBehaviour mb = call.Target as MonoBehaviour;
		if ((object)mb != null)
		{
			mTarget = mb;
			mMethodName = call.Method.Name;
			mCachedCallback = call;
		}
		else
		{
			mRawCallback = call;
		}
	}

	// Invokes the method; false when there is nothing (left) to call.
	internal bool Execute()
	{
		Callback call = GetCallback();
		if (call == null)
		{
			return false;
		}
		call();
		return true;
	}

	Callback GetCallback()
	{
		if (mRawCallback != null)
		{
			return mRawCallback;
		}

		// A target that was set but has been destroyed since: nothing to call
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return null;
		}

		if (mCachedCallback == null)
		{
			// Look the method up by name, most derived type first, as NGUI does for inspector wiring
			for (Type type = mTarget.GetType(); type != null && mCachedCallback == null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(mMethodName,
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, Type.EmptyTypes, null);
				if (method != null && method.ReturnType == typeof(void))
				{
					mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
				}
			}
			if (mCachedCallback == null)
			{
				Debug.Log("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
			}
		}
		return mCachedCallback;
	}

	bool Matches(Callback call)
	{
		if (call == null)
		{
			return false;
		}
		if (mRawCallback != null)
		{
			return mRawCallback.Equals(call);
		}
		MonoBehaviour mb = call.Target as MonoBehaviour;
		return (object)mb != null && (object)mb == (object)mTarget && string.Equals(mMethodName, call.Method.Name);
	}

	// Adds the callback unless the list already holds it.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null)
		{
			return null;
		}
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate existing = list[i];
			if (existing != null && existing.Matches(callback))
			{
				return existing;
			}
		}
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	// Removes the delegate that Add made for this callback (same target and method).
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null)
		{
			return false;
		}
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate del = list[i];
			if (del != null && del.Matches(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	// Calls each delegate of the list. Works on a copy so that callbacks may add or remove
	// delegates: one removed by an earlier callback is skipped, one added is not called this time.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null || list.Count == 0)
		{
			return;
		}
		EventDelegate[] snapshot = list.ToArray();
		for (int i = 0; i < snapshot.Length; i++)
		{
			EventDelegate del = snapshot[i];
			if (del != null && ContainsReference(list, del))
			{
				del.Execute();
			}
		}
	}

	static bool ContainsReference(List<EventDelegate> list, EventDelegate del)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if ((object)list[i] == (object)del)
			{
				return true;
			}
		}
		return false;
	}
}
