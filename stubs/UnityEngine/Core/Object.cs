// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject (Unity engine, not available here): the object tree, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal readonly int m_Id = ++s_NextId;
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
			set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return this == other as Object && (other is Object || other == null); }
		public override int GetHashCode() { return m_Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) Engine.pendingDestroy.Add(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).m_GameObject : null);
			if (go != null) go.transform.root.m_GameObject.m_DontDestroy = true;
		}
		public static T FindObjectOfType<T>() where T : Object
		{
			// Unity names no order; the newest is found first, so a scene's own object wins over an older persistent one.
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[all.Length - 1] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.objects)
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				if (go is T) found.Add((T)(Object)go);
				foreach (Component c in go.m_Components)
					if (c is T && !c.m_Destroyed) found.Add((T)(Object)c);
			}
			return found.ToArray();
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, true, position, rotation); }
	}

	public class ScriptableObject : Object { }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true, m_Asset, m_DontDestroy;
		internal string m_Tag = "Untagged";

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			m_Name = name;
			m_Asset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.objects.Add(this);
		}

		internal bool IsAsset { get { return m_Transform.root.m_GameObject.m_Asset; } }
		internal bool IsLive { get { return !m_Destroyed && !IsAsset; } }

		public Transform transform { get { if (m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it."); return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && !req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			if (componentType == typeof(RectTransform))
			{
				if (m_Transform is RectTransform) return m_Transform;
				RectTransform rt = new RectTransform();
				rt.TakeOver(m_Transform);
				m_Transform = rt;
				m_Components[0] = rt;
				return rt;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.Ensure(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in m_Components) if (c is T) return (T)(object)c;
			return default(T);
		}
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components) if (c is T) results.Add((T)(object)c);
		}
		public T GetComponentInChildren<T>() { return m_Transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_Transform.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_Transform.GetComponentsInChildren<T>(includeInactive); }

		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (!go.IsLive || !go.activeInHierarchy || go.m_Name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.m_Parent;
					if (t == null || t.m_GameObject.m_Name != parts[i]) break;
				}
				if (i < 0 && (!name.StartsWith("/") || t.m_Parent == null)) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken, m_Started, m_EnabledState;

		void CheckAlive() { if (m_Destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it."); }
		public GameObject gameObject { get { CheckAlive(); return m_GameObject; } }
		public Transform transform { get { CheckAlive(); return m_GameObject.m_Transform; } }
		public string tag { get { return m_GameObject.m_Tag; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { List<T> list = new List<T>(); m_GameObject.GetComponents(list); return list.ToArray(); }
		public T GetComponentInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(m_GameObject.m_Transform, false, list, true);
			return list.Count > 0 ? list[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> list = new List<T>(); GetComponentsInChildren(includeInactive, list); return list.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			Collect(m_GameObject.m_Transform, includeInactive, result, false);
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> result, bool firstOnly)
		{
			if (!includeInactive && !t.m_GameObject.activeInHierarchy) return;
			foreach (Component c in t.m_GameObject.m_Components)
				if (c is T) { result.Add((T)(object)c); if (firstOnly) return; }
			foreach (Transform child in t.m_Children)
			{
				Collect(child, includeInactive, result, firstOnly);
				if (firstOnly && result.Count > 0) return;
			}
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_GameObject.m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_GameObject.m_Components.ToArray())
				if (Engine.Send(c, methodName)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; Engine.Ensure(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, null), methodName);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop();
		}
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
