// Stand-in for UnityEngine.Physics2D, RaycastHit2D, Collision2D, ContactPoint2D and LayerMask (Unity engine, not available here): queries over the live 2D colliders, and the fixed step that moves bodies and sends trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		internal Collider2D m_Collider;
		internal Vector2 m_Point;
		internal float m_Distance;

		public Collider2D collider { get { return m_Collider; } }
		public Rigidbody2D rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
		public Vector2 point { get { return m_Point; } }
		public float distance { get { return m_Distance; } }
	}

	public struct ContactPoint2D
	{
		internal Vector2 m_Point;
		public Vector2 point { get { return m_Point; } }
	}

	public class Collision2D
	{
		internal Collider2D m_Collider;
		internal ContactPoint2D[] m_Contacts;

		public Collider2D collider { get { return m_Collider; } }
		public Rigidbody2D rigidbody { get { return m_Collider.attachedRigidbody; } }
		public GameObject gameObject { get { return m_Collider.gameObject; } }
		public ContactPoint2D[] contacts { get { return m_Contacts; } }
	}

	public struct LayerMask
	{
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Engine.Layers, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Engine.Layers[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
				if (NameToLayer(name) >= 0) mask |= 1 << NameToLayer(name);
			return mask;
		}
	}

	public class Physics2D
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		static readonly bool[,] s_IgnoreLayers = new bool[32, 32];
		static readonly HashSet<long> s_IgnorePairs = new HashSet<long>();
		static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();

		class Contact { public Collider2D a, b; public bool trigger; public Vector2 point; }

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		static long Key(Collider2D a, Collider2D b) { return a.m_Id < b.m_Id ? ((long)a.m_Id << 32) | (uint)b.m_Id : ((long)b.m_Id << 32) | (uint)a.m_Id; }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			s_IgnoreLayers[layer1, layer2] = ignore;
			s_IgnoreLayers[layer2, layer1] = ignore;
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { s_IgnorePairs.Add(Key(collider1, collider2)); }

		static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			foreach (Collider2D c in s_Live.ToArray())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Shape2D s = c.GetShape();
				float t = dir == Vector2.zero ? ((s.Closest(origin) - origin).magnitude <= radius ? 0f : -1f) : s.Cast(origin, dir, radius);
				if (t < 0f || t > distance) continue;
				Vector2 at = origin + dir * t;
				hits.Add(new RaycastHit2D { m_Collider = c, m_Distance = t, m_Point = t == 0f && radius == 0f ? origin : s.Closest(at) });
			}
			hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
			return hits;
		}

		static List<Collider2D> s_Live { get { return Collider2D.s_Live; } }

		static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
		{
			int n = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = hits[i];
			return n;
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(origin, radius, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			return Cast(origin, radius, direction, distance, layerMask).ToArray();
		}

		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
		{
			return Fill(Cast(origin, radius, direction, distance, layerMask), results);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			return CircleCast(origin, 0f, direction, distance, DefaultRaycastLayers);
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
		{
			return Fill(Cast(origin, 0f, direction, distance, layerMask), results);
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			return Cast(point, radius, Vector2.zero, 0f, layerMask).ConvertAll(h => h.m_Collider).ToArray();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		// One fixed step (called by Engine.Step after FixedUpdate): moves the bodies, then sends Enter/Stay/Exit for touching collider pairs.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D body in Rigidbody2D.s_Live.ToArray()) body.Step(dt);
			Physics.Simulate(dt);

			Collider2D[] live = s_Live.ToArray();
			Shape2D[] shapes = new Shape2D[live.Length];
			Rigidbody2D[] bodies = new Rigidbody2D[live.Length];
			for (int i = 0; i < live.Length; i++)
			{
				shapes[i] = live[i].GetShape();
				bodies[i] = live[i].attachedRigidbody;
			}
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			for (int i = 0; i < live.Length; i++)
				for (int j = i + 1; j < live.Length; j++)
				{
					Collider2D a = live[i], b = live[j];
					if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
					if (s_IgnoreLayers[a.gameObject.layer, b.gameObject.layer] || !shapes[i].Overlaps(shapes[j])) continue;
					long key = Key(a, b);
					if (s_IgnorePairs.Contains(key)) continue;
					Vector2 p = (shapes[j].Closest(shapes[i].center) + shapes[i].Closest(shapes[j].center)) / 2f;
					now[key] = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger, point = p };
				}
			Dictionary<long, Contact> before = s_Contacts;
			s_Contacts = now;
			foreach (KeyValuePair<long, Contact> e in now)
			{
				Contact old;
				bool stay = before.TryGetValue(e.Key, out old) && old.trigger == e.Value.trigger;
				Notify(e.Value, stay ? "Stay2D" : "Enter2D");
			}
			foreach (KeyValuePair<long, Contact> e in before)
				if (!now.ContainsKey(e.Key) && e.Value.a.m_EnabledState && e.Value.b.m_EnabledState) Notify(e.Value, "Exit2D");
		}

		static void Notify(Contact c, string phase)
		{
			string name = (c.trigger ? "OnTrigger" : "OnCollision") + phase;
			Send(c.a, c.b, name, c);
			Send(c.b, c.a, name, c);
		}

		static void Send(Collider2D self, Collider2D other, string name, Contact c)
		{
			if (!self.m_EnabledState || !other.m_EnabledState) return;
			object arg = c.trigger ? (object)other : new Collision2D { m_Collider = other, m_Contacts = new ContactPoint2D[] { new ContactPoint2D { m_Point = c.point } } };
			GameObject go = self.m_GameObject;
			Rigidbody2D body = self.attachedRigidbody;
			Engine.SendAll(go, name, arg);
			if (body != null && body.m_GameObject != go) Engine.SendAll(body.m_GameObject, name, arg);
		}
	}
}
