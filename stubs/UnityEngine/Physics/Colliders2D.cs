// Stand-in for UnityEngine.Collider2D, CircleCollider2D, BoxCollider2D and Rigidbody2D (Unity engine, not available here): 2D shapes on live objects and bodies moved by Physics2D.Simulate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		internal static readonly List<Collider2D> s_Live = new List<Collider2D>();

		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		void OnEnable() { s_Live.Add(this); }
		void OnDisable() { s_Live.Remove(this); }

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		public Bounds bounds
		{
			get
			{
				Shape2D s = GetShape();
				return new Bounds(new Vector3((s.min.x + s.max.x) / 2f, (s.min.y + s.max.y) / 2f, transform.position.z), new Vector3(s.max.x - s.min.x, s.max.y - s.min.y, 0f));
			}
		}

		internal Vector2 Center(Vector2 local) { return transform.TransformPoint(offset + local); }

		internal virtual Shape2D GetShape() { return Shape2D.Circle(Center(Vector2.zero), 0f); }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override Shape2D GetShape()
		{
			Vector3 s = transform.lossyScale;
			return Shape2D.Circle(Center(Vector2.zero), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Shape2D GetShape()
		{
			float x = size.x / 2f, y = size.y / 2f;
			return Shape2D.Polygon(new Vector2[] { Center(new Vector2(-x, -y)), Center(new Vector2(x, -y)), Center(new Vector2(x, y)), Center(new Vector2(-x, y)) });
		}
	}

	public enum ForceMode2D { Impulse = 1 }

	public sealed class Rigidbody2D : Component
	{
		internal static readonly List<Rigidbody2D> s_Live = new List<Rigidbody2D>();

		internal Vector2 m_Velocity, m_Force;
		internal bool m_Move;
		internal Vector2 m_MoveTarget;

		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float gravityScale { get; set; } = 1f;
		public bool freezeRotation { get; set; }
		public Vector2 centerOfMass { get; set; }

		void OnEnable() { s_Live.Add(this); }
		void OnDisable() { s_Live.Remove(this); m_Move = false; m_Velocity = m_Force = Vector2.zero; }

		public Vector2 position { get { return transform.position; } }

		public void MovePosition(Vector2 position)
		{
			m_Move = true;
			m_MoveTarget = position;
		}

		public void AddForce(Vector2 force) { m_Force += force; }

		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse) m_Velocity += force / mass;
			else m_Force += force;
		}

		internal void Step(float dt)
		{
			Transform t = transform;
			if (m_Move)
			{
				m_Move = false;
				t.position = new Vector3(m_MoveTarget.x, m_MoveTarget.y, t.position.z);
			}
			else if (!isKinematic)
			{
				m_Velocity += (Physics2D.gravity * gravityScale + m_Force / mass) * dt;
				m_Velocity = m_Velocity * (1f / (1f + dt * drag));
				if (m_Velocity != Vector2.zero) t.position += (Vector3)(m_Velocity * dt);
			}
			m_Force = Vector2.zero;
		}
	}

	// A collider's world shape: a circle or a convex polygon on the XY plane.
	internal struct Shape2D
	{
		public Vector2 center, min, max;
		public float radius;
		public Vector2[] points;

		public static Shape2D Circle(Vector2 c, float r)
		{
			return new Shape2D { center = c, radius = r, min = new Vector2(c.x - r, c.y - r), max = new Vector2(c.x + r, c.y + r) };
		}

		public static Shape2D Polygon(Vector2[] p)
		{
			Shape2D s = new Shape2D { points = p, min = p[0], max = p[0] };
			foreach (Vector2 v in p)
			{
				s.min = new Vector2(Math.Min(s.min.x, v.x), Math.Min(s.min.y, v.y));
				s.max = new Vector2(Math.Max(s.max.x, v.x), Math.Max(s.max.y, v.y));
				s.center += v / p.Length;
			}
			return s;
		}

		static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		internal static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		static Vector2 OnSegment(Vector2 a, Vector2 b, Vector2 p)
		{
			Vector2 e = b - a;
			float l = Dot(e, e);
			return l == 0f ? a : a + e * Mathf.Clamp01(Dot(p - a, e) / l);
		}

		public bool Contains(Vector2 p)
		{
			if (points == null) return (p - center).magnitude <= radius;
			int sign = 0;
			for (int i = 0; i < points.Length; i++)
			{
				float c = Cross(points[(i + 1) % points.Length] - points[i], p - points[i]);
				if (c == 0f) continue;
				if (sign == 0) sign = Math.Sign(c);
				else if (sign != Math.Sign(c)) return false;
			}
			return true;
		}

		// The point of the shape nearest to p (p itself when inside).
		public Vector2 Closest(Vector2 p)
		{
			if (Contains(p)) return p;
			if (points == null) return center + (p - center).normalized * radius;
			Vector2 best = points[0];
			for (int i = 0; i < points.Length; i++)
			{
				Vector2 q = OnSegment(points[i], points[(i + 1) % points.Length], p);
				if ((q - p).magnitude < (best - p).magnitude) best = q;
			}
			return best;
		}

		public bool Overlaps(Shape2D o)
		{
			if (min.x > o.max.x || o.min.x > max.x || min.y > o.max.y || o.min.y > max.y) return false;
			if (points == null) return (o.Closest(center) - center).magnitude <= radius;
			if (o.points == null) return (Closest(o.center) - o.center).magnitude <= o.radius;
			return !Separated(points, o.points) && !Separated(o.points, points);
		}

		static bool Separated(Vector2[] a, Vector2[] b)
		{
			for (int i = 0; i < a.Length; i++)
			{
				Vector2 e = a[(i + 1) % a.Length] - a[i], n = new Vector2(-e.y, e.x);
				float aMin = float.MaxValue, aMax = float.MinValue, bMin = float.MaxValue, bMax = float.MinValue;
				foreach (Vector2 v in a) { aMin = Math.Min(aMin, Dot(v, n)); aMax = Math.Max(aMax, Dot(v, n)); }
				foreach (Vector2 v in b) { bMin = Math.Min(bMin, Dot(v, n)); bMax = Math.Max(bMax, Dot(v, n)); }
				if (aMax < bMin || bMax < aMin) return true;
			}
			return false;
		}

		// Distance along unit dir at which a circle of radius r leaving o first touches the shape (negative: never).
		public float Cast(Vector2 o, Vector2 dir, float r)
		{
			if ((Closest(o) - o).magnitude <= r) return 0f;
			if (points == null) return RayCircle(o, dir, center, radius + r);
			float best = -1f;
			for (int i = 0; i < points.Length; i++)
			{
				Vector2 a = points[i], b = points[(i + 1) % points.Length], n = (new Vector2(a.y - b.y, b.x - a.x)).normalized * r;
				best = Min(best, RaySegment(o, dir, a + n, b + n));
				best = Min(best, RaySegment(o, dir, a - n, b - n));
				if (r > 0f) best = Min(best, RayCircle(o, dir, a, r));
			}
			return best;
		}

		static float Min(float a, float b) { return a < 0f ? b : b < 0f ? a : Math.Min(a, b); }

		static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
		{
			Vector2 m = o - c;
			float b = Dot(m, d), k = Dot(m, m) - r * r;
			if (k > 0f && b > 0f) return -1f;
			float disc = b * b - k;
			return disc < 0f ? -1f : Math.Max(0f, -b - (float)Math.Sqrt(disc));
		}

		static float RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float den = Cross(d, e);
			if (Math.Abs(den) < 1e-9f) return -1f;
			float t = Cross(a - o, e) / den, s = Cross(a - o, d) / den;
			return t >= 0f && s >= 0f && s <= 1f ? t : -1f;
		}
	}
}
