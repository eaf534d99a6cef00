// Stand-in for UnityEngine.Bounds, Ray, RectOffset and Resolution (Unity engine, not available here): small geometry and screen value types.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }
	}

	[Serializable]
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 extents { get { return m_Extents; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }

		public bool Contains(Vector3 point)
		{
			Vector3 d = point - m_Center;
			return Math.Abs(d.x) <= m_Extents.x && Math.Abs(d.y) <= m_Extents.y && Math.Abs(d.z) <= m_Extents.z;
		}

		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = i == 0 ? ray.origin.x - m_Center.x : i == 1 ? ray.origin.y - m_Center.y : ray.origin.z - m_Center.z;
				float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
				float e = i == 0 ? m_Extents.x : i == 1 ? m_Extents.y : m_Extents.z;
				if (Math.Abs(d) < 1e-12f)
				{
					if (Math.Abs(o) > e)
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (-e - o) / d, t2 = (e - o) / d;
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmax < tmin || tmax < 0f)
			{
				distance = 0f;
				return false;
			}
			distance = float.IsNegativeInfinity(tmin) ? 0f : tmin;
			return true;
		}
	}

	[Serializable]
	public sealed class RectOffset
	{
		public int top { get; set; }
		public int bottom { get; set; }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}
}
