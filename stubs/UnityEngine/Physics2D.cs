// Stand-in for UnityEngine's 2D physics queries over box colliders: Collider2D, BoxCollider2D,
// Physics2D (OverlapAreaNonAlloc, Raycast), RaycastHit2D and LayerMask (layer names from the project's
// ProjectSettings/TagManager.asset beside this assembly). Nothing is simulated; only queries.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = new Vector2(1, 1);
		[SerializeField] Vector2 m_Center;

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		// Unity 4's name for the offset
		public Vector2 center
		{
			set { m_Center = value; }
		}

		// The world box from the transform's position and scale, at the transform's z
		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 position = transform.position;
				Vector3 worldCenter = position + Vector3.Scale(scale, m_Center);
				worldCenter.z = position.z;
				Vector3 worldSize = new Vector3(Math.Abs(m_Size.x * scale.x), Math.Abs(m_Size.y * scale.y), 0);
				return new Bounds(worldCenter, worldSize);
			}
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public float distance;
	}

	public static class Physics2D
	{
		// The colliders whose box overlaps or touches the rectangle, at most results.Length of them
		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask)
		{
			float minX = Math.Min(pointA.x, pointB.x);
			float maxX = Math.Max(pointA.x, pointB.x);
			float minY = Math.Min(pointA.y, pointB.y);
			float maxY = Math.Max(pointA.y, pointB.y);
			int count = 0;
			foreach (Collider2D collider in Candidates(layerMask))
			{
				if (count >= results.Length)
				{
					break;
				}
				Bounds bounds = collider.bounds;
				if (bounds.min.x <= maxX && bounds.max.x >= minX && bounds.min.y <= maxY && bounds.max.y >= minY)
				{
					results[count++] = collider;
				}
			}
			return count;
		}

		// The nearest box the ray hits; a ray starting inside a box hits it at distance 0
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D hit = new RaycastHit2D();
			float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
			if (length <= 0)
			{
				return hit;
			}
			direction = direction / length;
			hit.distance = float.MaxValue;
			foreach (Collider2D collider in Candidates(layerMask))
			{
				Bounds bounds = collider.bounds;
				float enter = 0;
				float exit = distance;
				if (!Slab(origin.x, direction.x, bounds.min.x, bounds.max.x, ref enter, ref exit) ||
					!Slab(origin.y, direction.y, bounds.min.y, bounds.max.y, ref enter, ref exit))
				{
					continue;
				}
				if (enter < hit.distance)
				{
					hit.collider = collider;
					hit.distance = enter;
				}
			}
			if (hit.collider == null)
			{
				hit.distance = 0;
			}
			return hit;
		}

		static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit)
		{
			if (Math.Abs(direction) < 1e-9f)
			{
				return origin >= min && origin <= max;
			}
			float t1 = (min - origin) / direction;
			float t2 = (max - origin) / direction;
			enter = Math.Max(enter, Math.Min(t1, t2));
			exit = Math.Min(exit, Math.Max(t1, t2));
			return enter <= exit;
		}

		static IEnumerable<Collider2D> Candidates(int layerMask)
		{
			foreach (Collider2D collider in EngineHost.colliders)
			{
				if (!collider.destroyed && collider.enabled && collider.gameObject.activeInHierarchy &&
					(layerMask & (1 << collider.gameObject.layer)) != 0)
				{
					yield return collider;
				}
			}
		}
	}

	public struct LayerMask
	{
		static string[] layerNames;

		// -1 for a name the project doesn't have
		public static int NameToLayer(string layerName)
		{
			if (layerNames == null)
			{
				layerNames = LoadLayerNames();
			}
			return Array.IndexOf(layerNames, layerName);
		}

		// No bit for a name the project doesn't have
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}

		// The "layers:" list of TagManager.asset, one "- Name" line per layer from layer 0
		static string[] LoadLayerNames()
		{
			List<string> names = new List<string>();
			string path = Path.Combine(Resources.Folder("ProjectSettings"), "TagManager.asset");
			if (File.Exists(path))
			{
				bool inLayers = false;
				foreach (string line in File.ReadAllLines(path))
				{
					string trimmed = line.Trim();
					if (trimmed == "layers:")
					{
						inLayers = true;
					}
					else if (inLayers && trimmed.StartsWith("-"))
					{
						names.Add(trimmed.Substring(1).Trim());
					}
					else if (inLayers && trimmed.Length > 0)
					{
						break;
					}
				}
			}
			return names.ToArray();
		}
	}
}
