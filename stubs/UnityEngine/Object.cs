// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and the attributes the game uses. Lifecycle calls go through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = string.Empty;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// A destroyed object compares equal to null, as in Unity
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : (other == null && destroyed);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		// Done at the end of the frame
		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				EngineHost.pendingDestroy.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj != null)
			{
				EngineHost.DestroyNow(obj);
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		// Components on GameObjects active in hierarchy, disabled behaviours included
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject gameObject in EngineHost.gameObjects)
			{
				if (gameObject.destroyed || !gameObject.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(gameObject))
				{
					found.Add(gameObject);
				}
				foreach (Component component in gameObject.components)
				{
					if (type.IsInstanceOfType(component) && !component.destroyed)
					{
						found.Add(component);
					}
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfValue = true;
		[NonSerialized] int layerValue;
		[NonSerialized] Transform transformValue;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transformValue = new Transform();
			Attach(transformValue);
			EngineHost.gameObjects.Add(this);
		}

		public Transform transform { get { return transformValue; } }

		public int layer
		{
			get { return layerValue; }
			// Any int is stored here. Unity only accepts layers 0 to 31 and reports an error
			// otherwise.
			set { layerValue = value; }
		}

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!activeSelfValue || destroyed)
				{
					return false;
				}
				Transform parent = transformValue.parent;
				return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
			{
				return;
			}
			activeSelfValue = value;
			EngineHost.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type) == null)
				{
					AddComponent(require.m_Type);
				}
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			EngineHost.Refresh(component);
			return component;
		}

		internal void Attach(Component component)
		{
			component.gameObjectValue = this;
			components.Add(component);
			EngineHost.Register(component);
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T && !component.destroyed)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in components)
			{
				if (type.IsInstanceOfType(component) && !component.destroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in components)
			{
				if (component is T && !component.destroyed)
				{
					found.Add((T)(object)component);
				}
			}
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject gameObject, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !gameObject.activeInHierarchy)
			{
				return;
			}
			found.AddRange(gameObject.GetComponents<T>());
			Transform transform = gameObject.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				CollectInChildren(transform.GetChild(i).gameObject, includeInactive, found);
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		// To each MonoBehaviour that has the method (any visibility, inherited); no receiver is no error
		public void SendMessage(string methodName, object value)
		{
			// Unity's default RequireReceiver option logs an error when no component has the
			// method; this stub never does.
			if (!activeInHierarchy)
			{
				return;
			}
			foreach (Component component in components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null)
				{
					EngineHost.Invoke(behaviour, EngineHost.FindMethod(behaviour.GetType(), methodName, true), value);
				}
			}
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectValue;

		public GameObject gameObject { get { return gameObjectValue; } }

		public Transform transform { get { return gameObjectValue.transform; } }

		/// <summary>
		/// Only the getter is overridden, so setting a component's name stores it on the component,
		/// where this getter never reads it. In Unity, setting a component's name renames its
		/// GameObject.
		/// </summary>
		public override string name
		{
			get { return gameObjectValue.name; }
		}

		// Unity 4's shortcuts to the components beside this one
		public Camera camera { get { return GetComponent<Camera>(); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>()
		{
			return gameObjectValue.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return gameObjectValue.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObjectValue.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return gameObjectValue.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Transform : Component
	{
		[NonSerialized] Transform parentValue;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		[NonSerialized] internal Vector3 localPositionValue;
		[NonSerialized] internal Quaternion localRotationValue = Quaternion.identity;
		[NonSerialized] internal Vector3 localScaleValue = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parentValue, null) ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = ReferenceEquals(parentValue, null) ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(parentValue, null) ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = ReferenceEquals(parentValue, null) ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		// The parents' scales multiplied (their rotations left out)
		public Vector3 lossyScale
		{
			get { return ReferenceEquals(parentValue, null) ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
		}

		// Setting it keeps the world position, rotation and scale, as in Unity; null unparents
		public Transform parent
		{
			get { return parentValue; }
			set
			{
				if (ReferenceEquals(parentValue, value))
				{
					return;
				}
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				SetParentRaw(value);
				position = worldPosition;
				rotation = worldRotation;
				localScaleValue = ReferenceEquals(value, null) ? worldScale : InverseScale(worldScale, value.lossyScale);
				EngineHost.RefreshTree(gameObject);
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (!ReferenceEquals(parentValue, null))
			{
				parentValue.children.Remove(this);
			}
			parentValue = value;
			if (!ReferenceEquals(value, null))
			{
				value.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return InverseScale(Quaternion.Inverse(rotation) * (point - position), lossyScale);
		}

		static Vector3 InverseScale(Vector3 v, Vector3 scale)
		{
			return new Vector3(scale.x != 0 ? v.x / scale.x : 0, scale.y != 0 ? v.y / scale.y : 0, scale.z != 0 ? v.z / scale.z : 0);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		[NonSerialized] internal bool enabledNotified;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				EngineHost.Refresh(this);
			}
		}

		// What the engine does itself when the behaviour starts or stops running
		internal virtual void OnEngineEnable()
		{
		}

		internal virtual void OnEngineDisable()
		{
		}
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal int resumeFrame;
		internal bool stopped;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awakened;
		[NonSerialized] internal bool started;
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

		// Runs to the first yield at once; `yield return 0` or `null` waits one frame.
		// As in Unity, none starts on an inactive object
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				return null;
			}
			Coroutine coroutine = new Coroutine();
			coroutine.routine = routine;
			coroutines.Add(coroutine);
			EngineHost.coroutineOwners.Add(this);
			EngineHost.Step(this, coroutine);
			return coroutine;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type;

		public RequireComponent(Type requiredComponent)
		{
			m_Type = requiredComponent;
		}
	}
}
