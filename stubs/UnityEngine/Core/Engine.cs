// Stand-in for the Unity player loop (Unity engine, not available here): frames, lifecycle messages, coroutines, scenes, destruction. Driven by host/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> active = new List<Component>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool building;
		internal static int loadedLevel, pendingLevel = -1;
		internal static AsyncOperation pendingLoad;
		static double fixedAccumulator;

		internal static string[] Layers =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Players", "PlayerBullets", "Enemies", "EnemyBullets", "CollidingObjects", "IntangibleEnemies", "BubbleShields", "Despawner",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
		};

		internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

		public static event Action FrameStarted;
		internal static event Action Resetting;
		public static bool QuitRequested { get; set; }

		public static GameObject[] RootObjects { get { return objects.Where(o => o.IsLive && o.m_Transform.m_Parent == null).ToArray(); } }

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		public static GameObject Prefab(string name) { return new GameObject(name, true); }

		public static void LoadScene(int index)
		{
			Action build;
			if (!scenes.TryGetValue(index, out build)) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (GameObject go in objects.ToArray())
				if (go.m_Transform.m_Parent == null && go.IsLive && !go.m_DontDestroy) DestroyNow(go);
			objects.RemoveAll(o => o.m_Destroyed);
			loadedLevel = index;
			building = true;
			try { build(); }
			finally { building = false; }
			List<Component> all = new List<Component>();
			foreach (GameObject go in objects) if (go.IsLive) all.AddRange(go.m_Components);
			all.Sort((a, b) => a.m_Id.CompareTo(b.m_Id));
			foreach (Component c in all) Ensure(c);
			foreach (GameObject go in objects.ToArray())
				if (go.IsLive && go.activeInHierarchy)
					foreach (Component c in go.m_Components.ToArray())
						if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnLevelWasLoaded", index);
		}

		// Host-facing (tests): ends every object and forgets the run's state, as a new start of the player.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.IsLive && go.m_Transform.m_Parent == null) DestroyNow(go);
			objects.Clear();
			active.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			pendingLevel = -1;
			pendingLoad = null;
			QuitRequested = false;
			Time.scale = 1f;
			Input.Clear();
			Application.s_DataPath = null;
			PlayerPrefs.s_Ints = null;
			Resources.s_Assets.Clear();
			Random.rng = new System.Random(0);
			Time.t = Time.ut = Time.ft = fixedAccumulator = 0;
			Time.frames = 0;
			if (Resetting != null) Resetting();
		}

		public static void Quit()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.IsLive)
					foreach (Component c in go.m_Components.ToArray())
						if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnApplicationQuit");
		}

		public static void Step()
		{
			Time.frames++;
			Time.udt = 1f / 60f;
			Time.dt = Time.udt * Time.scale;
			Time.ut += Time.udt;
			Time.t += Time.dt;
			Input.NextFrame();
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				AsyncOperation op = pendingLoad;
				pendingLevel = -1;
				pendingLoad = null;
				LoadScene(level);
				if (op != null) op.done = true;
			}
			if (FrameStarted != null)
				try { FrameStarted(); }
				catch (Exception e) { LogException(e); }
			RunStarts();
			fixedAccumulator += Time.dt;
			while (fixedAccumulator >= Time.fixedDeltaTime)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.ft += Time.fixedDeltaTime;
				Time.inFixed = true;
				try
				{
					RunAll("FixedUpdate");
					Physics2D.Simulate(Time.fixedDeltaTime);
					Resume(Coroutine.Wait.FixedUpdate);
				}
				finally { Time.inFixed = false; }
			}
			RunStarts();
			RunAll("Update");
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.at > Time.time || !invokes.Contains(inv)) continue;
				if (inv.owner.m_Destroyed) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0f) inv.at += inv.repeat; else invokes.Remove(inv);
				Call(inv.owner, inv.method, null);
			}
			Resume(Coroutine.Wait.Frame);
			RunStarts();
			RunAll("LateUpdate");
			Resume(Coroutine.Wait.EndOfFrame);
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			objects.RemoveAll(o => o.m_Destroyed);
		}

		static void RunStarts()
		{
			foreach (Component c in active.ToArray())
				if (c.m_EnabledState && !c.m_Started)
				{
					c.m_Started = true;
					IEnumerator routine = Call(c, "Start", null) as IEnumerator;
					if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine, null);
				}
		}

		static void RunAll(string message)
		{
			foreach (Component c in active.ToArray())
				if (c.m_EnabledState && c.m_Started) Send(c, message);
		}

		static void Resume(Coroutine.Wait phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.m_Done && c.Ready(phase)) c.Run();
		}

		// Lifecycle: brings a component's Awake/OnEnable/OnDisable state in line with its object.
		internal static void Ensure(Component c)
		{
			if (building) return;
			GameObject go = c.m_GameObject;
			if (c.m_Destroyed || go == null || go.m_Destroyed) return;
			bool live = !go.IsAsset && go.activeInHierarchy;
			if (live && !c.m_Awoken)
			{
				c.m_Awoken = true;
				Send(c, "Awake");
				if (c.m_Destroyed) return;
				live = !go.IsAsset && go.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			bool want = live && (b == null || b.m_Enabled);
			if (want && !c.m_EnabledState)
			{
				c.m_EnabledState = true;
				active.Add(c);
				Send(c, "OnEnable");
			}
			else if (!want && c.m_EnabledState)
			{
				c.m_EnabledState = false;
				active.Remove(c);
				Send(c, "OnDisable");
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (!live && mb != null && mb.m_Coroutines.Count > 0) mb.StopAllCoroutines();
		}

		internal static void Refresh(GameObject go)
		{
			if (building || go.m_Destroyed) return;
			// OnEnable goes parent first, OnDisable child first.
			bool live = go.activeInHierarchy;
			if (live) foreach (Component c in go.m_Components.ToArray()) Ensure(c);
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) Refresh(child.m_GameObject);
			if (!live) foreach (Component c in go.m_Components.ToArray()) Ensure(c);
		}

		static void Subtree(Transform t, List<GameObject> list)
		{
			list.Add(t.m_GameObject);
			foreach (Transform c in t.m_Children) Subtree(c, list);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.m_Destroyed) return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
			List<Component> comps = new List<Component>();
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Subtree(go.m_Transform, tree);
				foreach (GameObject g in tree) comps.AddRange(g.m_Components);
				for (int i = tree.Count - 1; i >= 0; i--) foreach (Component c in tree[i].m_Components.ToArray()) Disable(c);
				foreach (Component c in comps) if (c.m_Awoken) Send(c, "OnDestroy");
				foreach (Component c in comps) Kill(c);
				foreach (GameObject g in tree) g.m_Destroyed = true;
				Transform p = go.m_Transform.m_Parent;
				if (p != null) p.m_Children.Remove(go.m_Transform);
			}
			else if (comp != null)
			{
				Disable(comp);
				if (comp.m_Awoken) Send(comp, "OnDestroy");
				Kill(comp);
				comp.m_GameObject.m_Components.Remove(comp);
			}
			else o.m_Destroyed = true;
		}

		static void Disable(Component c)
		{
			if (!c.m_EnabledState || c.m_Destroyed) return;
			c.m_EnabledState = false;
			active.Remove(c);
			Send(c, "OnDisable");
		}

		static void Kill(Component c)
		{
			c.m_Destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null) return;
			mb.StopAllCoroutines();
			invokes.RemoveAll(i => i.owner == (object)mb);
		}

		// Messages by name, on the most derived type first, any access modifier.
		internal static MethodInfo Find(Type type, string name, int args)
		{
			var key = (type, name, args);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
			methods[key] = found;
			return found;
		}

		internal static bool Send(Component c, string name, params object[] args)
		{
			MethodInfo m = Find(c.GetType(), name, args.Length);
			if (m == null && args.Length > 0 && (m = Find(c.GetType(), name, 0)) != null) args = Array.Empty<object>();
			if (m == null) return false;
			Invoke(m, c, args);
			return true;
		}

		// A message to every script on the object (animation events, physics callbacks).
		internal static void SendAll(GameObject go, string name, params object[] args)
		{
			if (go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) Send(c, name, args);
		}

		internal static object Call(Component c, string name, object[] args)
		{
			MethodInfo m = Find(c.GetType(), name, args == null ? 0 : args.Length);
			return m == null ? null : Invoke(m, c, args);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return null;
		}

		internal static void LogException(Exception e)
		{
			Console.Out.WriteLine(e.ToString());
			Console.Out.Flush();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			GameObject go = owner.m_GameObject;
			if (owner.m_Destroyed || go == null || go.IsAsset || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			coroutines.Add(c);
			owner.m_Coroutines.Add(c);
			c.Run();
			return c;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, FixedUpdate, EndOfFrame, Other }

		readonly MonoBehaviour m_Owner;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal readonly string m_MethodName;
		internal bool m_Done;
		Wait m_Wait;
		int m_Frame;
		float m_Until;
		AsyncOperation m_Operation;
		readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Stack.Push(routine);
			m_MethodName = methodName;
		}

		internal bool Ready(Wait phase)
		{
			if (m_Wait != phase) return false;
			if (phase != Wait.Frame) return true;
			if (Time.frames <= m_Frame || Time.time < m_Until) return false;
			return m_Operation == null || m_Operation.done;
		}

		internal void Stop()
		{
			if (m_Done) return;
			m_Done = true;
			Engine.coroutines.Remove(this);
			m_Owner.m_Coroutines.Remove(this);
		}

		internal void Run()
		{
			m_Wait = Wait.Other;
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.LogException(e); Stop(); return; }
				if (m_Done) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count > 0) continue;
					Stop();
					foreach (Coroutine w in m_Waiters.ToArray()) if (!w.m_Done) w.Run();
					return;
				}
				object y = top.Current;
				if (y is IEnumerator) { m_Stack.Push((IEnumerator)y); continue; }
				Coroutine child = y as Coroutine;
				if (child != null)
				{
					if (child.m_Done) continue;
					child.m_Waiters.Add(this);
					return;
				}
				m_Frame = Time.frames;
				m_Until = float.MinValue;
				m_Operation = y as AsyncOperation;
				if (y is WaitForFixedUpdate) m_Wait = Wait.FixedUpdate;
				else if (y is WaitForEndOfFrame) m_Wait = Wait.EndOfFrame;
				else
				{
					m_Wait = Wait.Frame;
					if (y is WaitForSeconds) m_Until = Time.time + ((WaitForSeconds)y).m_Seconds;
				}
				return;
			}
		}
	}

	public sealed class Time
	{
		internal static double t, ut, ft;
		internal static float dt, udt, scale = 1f;
		internal static int frames;
		internal static bool inFixed;

		public static float time { get { return (float)(inFixed ? ft : t); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledDeltaTime { get { return udt; } }
		public static float unscaledTime { get { return (float)ut; } }
		public static float realtimeSinceStartup { get { return (float)ut; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get { return scale; } set { scale = value; } }
		public static int frameCount { get { return frames; } }
	}
}
