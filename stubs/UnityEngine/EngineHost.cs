// Not Unity's: the host's side of the engine stand-in. It runs the game's behaviours as Unity does,
// one frame at a time (Starts, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, then destroys),
// feeds input, resizes the window and quits (OnDisable and OnDestroy on every object).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly HashSet<MonoBehaviour> coroutineOwners = new HashSet<MonoBehaviour>();
		internal static readonly List<AudioSource> audioSources = new List<AudioSource>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static bool anyDestroyed;

		// Simulated seconds a frame lasts
		public static float FrameTime = 1f / 60f;

		// Set by Application.Quit: the host stops after the frame
		public static bool QuitRequested { get; internal set; }

		public static void SetKey(KeyCode key, bool held)
		{
			Input.SetHeld(key, held);
		}

		// The user resizes the window
		public static void Resize(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void RunFrame()
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			foreach (AudioSource source in audioSources.ToArray())
			{
				source.Advance(Time.unscaledDeltaTime);
			}

			while (pendingStart.Count > 0)
			{
				MonoBehaviour[] starting = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour behaviour in starting)
				{
					if (!behaviour.started && behaviour.enabledNotified && !behaviour.destroyed)
					{
						behaviour.started = true;
						Call(behaviour, "Start");
					}
				}
			}

			MonoBehaviour[] running = behaviours.ToArray();
			float deltaTime = Time.deltaTime;
			while (Time.NextFixedStep())
			{
				CallAll(running, "FixedUpdate");
			}
			Time.deltaTime = deltaTime;
			CallAll(running, "Update");
			foreach (MonoBehaviour owner in new List<MonoBehaviour>(coroutineOwners))
			{
				foreach (Coroutine coroutine in owner.coroutines.ToArray())
				{
					if (coroutine.resumeFrame <= Time.frameCount)
					{
						Step(owner, coroutine);
					}
				}
			}
			CallAll(running, "LateUpdate");
			foreach (KeyCode key in Input.KeysDown())
			{
				Event.current = new Event(EventType.KeyDown, key);
				CallAll(running, "OnGUI");
			}
			// OnGUI here gets one KeyDown event per newly pressed key and then one Repaint. Unity
			// also sends a Layout event before each event, and sends mouse events; neither happens
			// here.
			Event.current = new Event(EventType.Repaint, KeyCode.None);
			CallAll(running, "OnGUI");

			while (pendingDestroy.Count > 0)
			{
				Object[] destroying = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object obj in destroying)
				{
					DestroyNow(obj);
				}
			}
			if (anyDestroyed)
			{
				anyDestroyed = false;
				behaviours.RemoveAll(b => b.destroyed);
				gameObjects.RemoveAll(g => g.destroyed);
				audioSources.RemoveAll(s => s.destroyed);
				colliders.RemoveAll(c => c.destroyed);
			}
		}

		// Quits as Unity does: OnDisable and OnDestroy on every object; the world is empty afterwards
		public static void Quit()
		{
			// No OnApplicationQuit is sent here. Unity sends it to all game objects before the
			// OnDisable and OnDestroy calls.
			foreach (GameObject gameObject in gameObjects.ToArray())
			{
				if (!gameObject.destroyed && ReferenceEquals(gameObject.transform.parent, null))
				{
					DestroyNow(gameObject);
				}
			}
			gameObjects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			pendingDestroy.Clear();
			coroutineOwners.Clear();
			audioSources.Clear();
			colliders.Clear();
			QuitRequested = false;
		}

		internal static void Register(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				behaviours.Add(behaviour);
			}
			else if (component is AudioSource)
			{
				audioSources.Add((AudioSource)component);
			}
			else if (component is Collider2D)
			{
				colliders.Add((Collider2D)component);
			}
		}

		// Brings a component's calls up to date with its object's state: Awake once the object is first
		// active in hierarchy, OnEnable / OnDisable when "enabled and active" changes, Start queued
		internal static void Refresh(Component component)
		{
			if (component.destroyed || ReferenceEquals(component.gameObject, null))
			{
				return;
			}
			bool active = component.gameObject.activeInHierarchy;
			MonoBehaviour monoBehaviour = component as MonoBehaviour;
			if (monoBehaviour != null && active && !monoBehaviour.awakened)
			{
				monoBehaviour.awakened = true;
				Call(monoBehaviour, "Awake");
			}
			Behaviour behaviour = component as Behaviour;
			if (behaviour == null)
			{
				return;
			}
			bool running = behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed;
			if (running == behaviour.enabledNotified)
			{
				return;
			}
			behaviour.enabledNotified = running;
			if (running)
			{
				behaviour.OnEngineEnable();
				if (monoBehaviour != null)
				{
					Call(monoBehaviour, "OnEnable");
					if (!monoBehaviour.started && !pendingStart.Contains(monoBehaviour))
					{
						pendingStart.Add(monoBehaviour);
					}
				}
			}
			else
			{
				behaviour.OnEngineDisable();
				if (monoBehaviour != null)
				{
					Call(monoBehaviour, "OnDisable");
				}
			}
		}

		// The same for an object and all below it, parents first; coroutines stop on inactive objects
		internal static void RefreshTree(GameObject gameObject)
		{
			if (gameObject.destroyed)
			{
				return;
			}
			if (!gameObject.activeInHierarchy)
			{
				foreach (Component component in gameObject.components)
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null)
					{
						StopCoroutines(behaviour);
					}
				}
			}
			foreach (Component component in gameObject.components.ToArray())
			{
				Refresh(component);
			}
			foreach (Transform child in gameObject.transform.children.ToArray())
			{
				RefreshTree(child.gameObject);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			GameObject gameObject = obj as GameObject;
			if (!ReferenceEquals(gameObject, null))
			{
				foreach (Transform child in gameObject.transform.children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component component in gameObject.components.ToArray())
				{
					DestroyComponent(component);
				}
				gameObject.transform.SetParentRaw(null);
				gameObject.destroyed = true;
			}
			else if (!(obj is Transform))
			{
				Component component = obj as Component;
				if (!ReferenceEquals(component, null))
				{
					DestroyComponent(component);
					component.gameObject.components.Remove(component);
				}
				else
				{
					obj.destroyed = true;
				}
			}
			anyDestroyed = true;
		}

		static void DestroyComponent(Component component)
		{
			Behaviour behaviour = component as Behaviour;
			if (behaviour != null && behaviour.enabledNotified)
			{
				behaviour.enabledNotified = false;
				behaviour.OnEngineDisable();
				if (behaviour is MonoBehaviour)
				{
					Call((MonoBehaviour)behaviour, "OnDisable");
				}
			}
			MonoBehaviour monoBehaviour = component as MonoBehaviour;
			if (monoBehaviour != null)
			{
				StopCoroutines(monoBehaviour);
				if (monoBehaviour.awakened)
				{
					Call(monoBehaviour, "OnDestroy");
				}
			}
			component.destroyed = true;
		}

		static void StopCoroutines(MonoBehaviour behaviour)
		{
			foreach (Coroutine coroutine in behaviour.coroutines)
			{
				coroutine.stopped = true;
			}
			behaviour.coroutines.Clear();
			coroutineOwners.Remove(behaviour);
		}

		internal static void Step(MonoBehaviour owner, Coroutine coroutine)
		{
			bool running = false;
			try
			{
				running = !coroutine.stopped && coroutine.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			// The value the routine yields is never read, so every yield waits exactly one frame.
			// Unity would instead wait out a WaitForSeconds, a WaitForEndOfFrame or a yielded
			// nested coroutine.
			coroutine.resumeFrame = Time.frameCount + 1;
			if (!running)
			{
				owner.coroutines.Remove(coroutine);
				if (owner.coroutines.Count == 0)
				{
					coroutineOwners.Remove(owner);
				}
			}
		}

		static void CallAll(MonoBehaviour[] running, string methodName)
		{
			foreach (MonoBehaviour behaviour in running)
			{
				if (behaviour.started && behaviour.enabledNotified && !behaviour.destroyed)
				{
					Call(behaviour, methodName);
				}
			}
		}

		static void Call(MonoBehaviour behaviour, string methodName)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), methodName, false);
			if (method != null)
			{
				Invoke(behaviour, method, null);
			}
		}

		// The method of that name on the most derived type that declares it, any visibility
		internal static MethodInfo FindMethod(Type type, string methodName, bool allowArgument)
		{
			Dictionary<string, MethodInfo> cache;
			if (!methods.TryGetValue(type, out cache))
			{
				cache = new Dictionary<string, MethodInfo>();
				methods[type] = cache;
			}
			string key = allowArgument ? methodName + "(value)" : methodName;
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == methodName && method.GetParameters().Length <= 1)
					{
						found = method;
						if (method.GetParameters().Length == 0)
						{
							break;
						}
					}
				}
			}
			if (found != null && found.GetParameters().Length == 1 && !allowArgument)
			{
				found = null;
			}
			cache[key] = found;
			return found;
		}

		internal static void Invoke(MonoBehaviour behaviour, MethodInfo method, object argument)
		{
			if (method == null)
			{
				return;
			}
			try
			{
				// The return value is discarded. A Start declared to return IEnumerator, which
				// Unity runs as a coroutine, never runs its body here, because calling an iterator
				// method only creates the enumerator.
				method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { argument });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}
}
