// Stand-in for UnityEngine.Physics, Collider, Rigidbody, RaycastHit and ForceMode (Unity engine, not available here): ray queries against the world boxes of live 3D colliders; bodies spin by their angular velocity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal float m_Distance;
		public Vector3 point { get { return m_Point; } }
	}

	public enum ForceMode { VelocityChange = 2 }

	// A box (center, size in local space); Unity's concrete colliders are not used by the game.
	public class Collider : Component
	{
		internal static readonly List<Collider> s_Live = new List<Collider>();

		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		void OnEnable() { s_Live.Add(this); }
		void OnDisable() { s_Live.Remove(this); }

		public Bounds bounds
		{
			get
			{
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(center + new Vector3(((i & 1) - 0.5f) * size.x, ((i >> 1 & 1) - 0.5f) * size.y, ((i >> 2 & 1) - 0.5f) * size.z));
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				return new Bounds((min + max) / 2f, max - min);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float d;
			hitInfo = new RaycastHit();
			if (!bounds.IntersectRay(ray, out d) || d > maxDistance) return false;
			hitInfo.m_Point = ray.origin + ray.direction * d;
			hitInfo.m_Distance = d;
			return true;
		}
	}

	public sealed class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> s_Live = new List<Rigidbody>();
		internal Vector3 m_AngularVelocity;

		void OnEnable() { s_Live.Add(this); }
		void OnDisable() { s_Live.Remove(this); }

		public Vector3 position { get { return transform.position; } }

		public void AddTorque(Vector3 torque, ForceMode mode) { m_AngularVelocity += torque; }
	}

	public class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			return RaycastAll(origin, direction, maxDistance, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Ray ray = new Ray(origin, direction);
			foreach (Collider c in Collider.s_Live.ToArray())
			{
				RaycastHit hit;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
			}
			return hits.ToArray();
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in RaycastAll(start, end - start, Vector3.Distance(start, end), layerMask))
				if (!found || hit.m_Distance < hitInfo.m_Distance)
				{
					hitInfo = hit;
					found = true;
				}
			return found;
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody body in Rigidbody.s_Live.ToArray())
			{
				Vector3 w = body.m_AngularVelocity;
				if (w != Vector3.zero) body.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * body.transform.rotation;
			}
		}
	}
}
