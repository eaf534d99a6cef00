// Stand-in for UnityEngine.Camera and Screen (Unity engine, not available here): viewport/world/screen conversions from the camera's transform and lens, a screen that keeps its last resolution; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_Live = new List<Camera>();

		const float FieldOfView = 60f, FarClipPlane = 1000f;

		public float nearClipPlane { get; set; } = 0.3f;
		static float Aspect { get { return (float)Screen.width / Screen.height; } }

		[NonSerialized] bool m_CustomProjection;
		[NonSerialized] Matrix4x4 m_Projection;

		void OnEnable() { s_Live.Add(this); }
		void OnDisable() { s_Live.Remove(this); }

		public static Camera main
		{
			get
			{
				foreach (Camera c in s_Live) if (c.m_GameObject.tag == "MainCamera") return c;
				return s_Live.Count > 0 ? s_Live[0] : null;
			}
		}

		// Half width and height of the view at distance z in front of the camera.
		Vector2 HalfExtents(float z)
		{
			float h = (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2f) * z;
			return new Vector2(h * Aspect, h);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(local.z);
			return new Vector3(local.x / half.x / 2f + 0.5f, local.y / half.y / 2f + 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection) return m_Projection;
				float n = nearClipPlane, f = FarClipPlane, cot = 1f / (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2f);
				Matrix4x4 m = new Matrix4x4();
				m.m00 = cot / Aspect;
				m.m11 = cot;
				m.m22 = -(f + n) / (f - n);
				m.m23 = -2f * f * n / (f - n);
				m.m32 = -1f;
				return m;
			}
			set
			{
				m_Projection = value;
				m_CustomProjection = true;
			}
		}

		public void ResetProjectionMatrix() { m_CustomProjection = false; }

		// The view always follows the transform (no custom world-to-camera matrix is kept), so there is nothing to reset.
		public void ResetWorldToCameraMatrix() { }
	}

	public sealed class Screen
	{
		// The last resolution and window mode are kept in PlayerPrefs, so the next run starts at them; the first starts at 1920x1080 full screen.
		public static int width { get { return Kept("Screen width", 1920); } }
		public static int height { get { return Kept("Screen height", 1080); } }
		public static bool fullScreen { get { return PlayerPrefs.GetInt("Screen windowed") == 0; } }
		static int Kept(string key, int first) { int value = PlayerPrefs.GetInt(key); return value > 0 ? value : first; }

		public static Resolution[] resolutions
		{
			get
			{
				int[] sizes = { 1280, 720, 1366, 768, 1600, 900, 1920, 1080 };
				Resolution[] list = new Resolution[sizes.Length / 2];
				for (int i = 0; i < list.Length; i++) list[i] = new Resolution { width = sizes[i * 2], height = sizes[i * 2 + 1], refreshRate = 60 };
				return list;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			PlayerPrefs.SetInt("Screen width", width);
			PlayerPrefs.SetInt("Screen height", height);
			PlayerPrefs.SetInt("Screen windowed", fullscreen ? 0 : 1);
		}
	}
}
