// Stand-in for UnityEngine.Camera: no rendering; keeps the lens settings and projects points
// between world, viewport and a screen of Screen.width x Screen.height pixels through the
// camera's transform (perspective with the vertical fieldOfView, or orthographic).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView = 60f;
		public bool orthographic;
		/// <summary>Half the view's height in world units when orthographic.</summary>
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		public Camera() { cameras.Add(this); }

		static List<Camera> Live()
		{
			cameras.RemoveAll(c => c == null);
			return cameras;
		}

		/// <summary>The first enabled, active camera tagged "MainCamera"; else the first enabled, active camera.</summary>
		public static Camera main
		{
			get
			{
				List<Camera> live = Live();
				foreach (Camera c in live)
					if (c.gameObject != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				foreach (Camera c in live)
					if (c.gameObject != null && c.isActiveAndEnabled) return c;
				return null;
			}
		}

		/// <summary>The enabled cameras on active objects.</summary>
		public static Camera[] allCameras
		{
			get { return Live().FindAll(c => c.gameObject != null && c.isActiveAndEnabled).ToArray(); }
		}
		public static int allCamerasCount { get { return allCameras.Length; } }

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		/// <summary>Width divided by height of the screen.</summary>
		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		// Half the view's size at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight(float distance)
		{
			if (orthographic) return orthographicSize;
			return (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0) * distance;
		}

		/// <summary>(0,0) bottom-left to (1,1) top-right; z is the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeight(local.z);
			float halfW = halfH * aspect;
			return new Vector3(0.5f + 0.5f * local.x / halfW, 0.5f + 0.5f * local.y / halfH, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeight(position.z);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>Pixels from the bottom-left corner; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}
	}
}
