// Stand-in for Unity's Object.Instantiate: a deep clone of a GameObject hierarchy that copies what
// Unity serializes (public and [SerializeField] fields; not [NonSerialized] fields nor delegates).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
		static readonly object notSerialized = new object();

		public static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject;
			if (ReferenceEquals(source, null))
			{
				source = ((Component)original).gameObject;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			if (placed)
			{
				clone.transform.position = position;
				clone.transform.rotation = rotation;
			}

			// Awake and OnEnable run before Instantiate returns when the clone is active
			EngineHost.RefreshTree(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name);
			clone.layer = source.layer;
			clone.activeSelfValue = source.activeSelf;
			Transform transform = clone.transform;
			transform.SetParentRaw(parent);
			transform.localPositionValue = source.transform.localPositionValue;
			transform.localRotationValue = source.transform.localRotationValue;
			transform.localScaleValue = source.transform.localScaleValue;
			map[source] = clone;
			map[source.transform] = transform;

			foreach (Component component in source.components)
			{
				if (component is Transform || component.destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
				clone.Attach(copy);
				map[component] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, transform, map);
			}
			return clone;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo field in GetSerializedFields(source.GetType()))
			{
				object value = CloneValue(field.GetValue(source), map, depth);
				if (value != notSerialized)
				{
					field.SetValue(target, value);
				}
			}
		}

		static FieldInfo[] GetSerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (serializedFields.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(InstanceFields))
				{
					if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false) ||
						typeof(Delegate).IsAssignableFrom(field.FieldType) ||
						!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
					{
						continue;
					}
					list.Add(field);
				}
			}
			fields = list.ToArray();
			serializedFields[type] = fields;
			return fields;
		}

		// Unity objects inside the cloned hierarchy point at their clones, others stay;
		// arrays, lists and [Serializable] classes are copied, anything Unity can't serialize is left out
		static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null stays null in this stub, whereas Unity's serialization gives the clone an
			// empty array or list, or a new instance of a [Serializable] class, in its place.
			if (value == null)
			{
				return null;
			}
			Object unityObject = value as Object;
			if (!ReferenceEquals(unityObject, null))
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string)
			{
				return value;
			}
			if (depth > 10)
			{
				return notSerialized;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object item = CloneValue(array.GetValue(i), map, depth + 1);
					copy.SetValue(item != notSerialized ? item : null, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object copy = CloneValue(item, map, depth + 1);
					list.Add(copy != notSerialized ? copy : null);
				}
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate) && !(value is IEnumerable))
			{
				// The copy has the value's runtime type here, while Unity serializes such a field
				// by its declared type, so a subclass's extra fields are lost there.
				object copy = type.GetConstructor(InstanceFields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ?
					Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return notSerialized;
		}
	}
}
