// Stand-in for UnityEngine.Camera and GeometryUtility.CalculateFrustumPlanes, for a camera looking
// along +z without rotation (as the game's cameras do). Nothing is rendered.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60;
		[SerializeField] float m_OrthographicSize = 5;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_NearClipPlane = 0.3f;
		[SerializeField] float m_FarClipPlane = 1000;

		public float fieldOfView
		{
			get { return m_FieldOfView; }
		}

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public bool isOrthoGraphic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		public int cullingMask
		{
			// This stub drops the mask, while Unity's camera stores it and draws only the layers
			// it selects.
			set { }
		}

		public float nearClipPlane { get { return m_NearClipPlane; } }

		public float farClipPlane { get { return m_FarClipPlane; } }

		// The screen's width over its height
		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		// Half the view's height at a distance in front of the camera
		internal float HalfHeightAt(float distance)
		{
			return m_Orthographic ? m_OrthographicSize : distance * (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cameraPosition = transform.position;
			float distance = position.z - cameraPosition.z;
			float halfHeight = HalfHeightAt(distance);
			float halfWidth = halfHeight * aspect;
			float x = (position.x - cameraPosition.x) / halfWidth;
			float y = (position.y - cameraPosition.y) / halfHeight;
			return new Vector3((x + 1) * 0.5f * Screen.width, (y + 1) * 0.5f * Screen.height, distance);
		}
	}

	public static class GeometryUtility
	{
		// Unity's six planes in its order (left, right, bottom, top, near, far), normals pointing inwards
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 p = camera.transform.position;
			Vector3 near = p + new Vector3(0, 0, camera.nearClipPlane);
			Vector3 far = p + new Vector3(0, 0, camera.farClipPlane);
			Plane[] planes = new Plane[6];
			if (camera.isOrthoGraphic)
			{
				float halfHeight = camera.orthographicSize;
				float halfWidth = halfHeight * camera.aspect;
				planes[0] = new Plane(new Vector3(1, 0, 0), p - new Vector3(halfWidth, 0, 0));
				planes[1] = new Plane(new Vector3(-1, 0, 0), p + new Vector3(halfWidth, 0, 0));
				planes[2] = new Plane(new Vector3(0, 1, 0), p - new Vector3(0, halfHeight, 0));
				planes[3] = new Plane(new Vector3(0, -1, 0), p + new Vector3(0, halfHeight, 0));
			}
			else
			{
				float tanHalfHeight = camera.HalfHeightAt(1);
				float tanHalfWidth = tanHalfHeight * camera.aspect;
				planes[0] = new Plane(new Vector3(1, 0, tanHalfWidth), p);
				planes[1] = new Plane(new Vector3(-1, 0, tanHalfWidth), p);
				planes[2] = new Plane(new Vector3(0, 1, tanHalfHeight), p);
				planes[3] = new Plane(new Vector3(0, -1, tanHalfHeight), p);
			}
			planes[4] = new Plane(new Vector3(0, 0, 1), near);
			planes[5] = new Plane(new Vector3(0, 0, -1), far);
			return planes;
		}
	}
}
