// Stand-in for Unity's Object.Instantiate copying (Unity engine, not available here): deep copy of an object tree, references into the tree pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_Deep = new Dictionary<Type, bool>();
		static readonly Type[] s_Core = { typeof(Object), typeof(GameObject), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			if (source == null)
			{
				Object copy = (Object)Create(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			List<Component> pairs = new List<Component>();
			GameObject root = CopyTree(source.m_Transform, null, map, pairs);
			root.m_Name = source.m_Name + "(Clone)";
			for (int i = 0; i < pairs.Count; i += 2)
			{
				CopyFields(pairs[i], pairs[i + 1], map);
				if (pairs[i] is Behaviour) ((Behaviour)pairs[i + 1]).m_Enabled = ((Behaviour)pairs[i]).m_Enabled;
			}
			root.m_Transform.m_LocalPosition = place ? position : source.m_Transform.position;
			root.m_Transform.m_LocalRotation = place ? rotation : source.m_Transform.rotation;
			Engine.Refresh(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(Transform src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject s = src.m_GameObject, g = new GameObject(s.m_Name);
			g.m_ActiveSelf = s.m_ActiveSelf;
			g.layer = s.layer;
			g.isStatic = s.isStatic;
			g.m_Tag = s.m_Tag;
			if (src is RectTransform) { g.AddComponent(typeof(RectTransform)); ((RectTransform)g.m_Transform).sizeDelta = ((RectTransform)src).sizeDelta; }
			Transform t = g.m_Transform;
			t.m_LocalPosition = src.m_LocalPosition;
			t.m_LocalRotation = src.m_LocalRotation;
			t.m_LocalScale = src.m_LocalScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			map[s] = g;
			map[src] = t;
			foreach (Component c in s.m_Components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Create(c.GetType());
				copy.m_GameObject = g;
				g.m_Components.Add(copy);
				map[c] = copy;
				pairs.Add(c);
				pairs.Add(copy);
			}
			foreach (Transform child in src.m_Children) CopyTree(child, t, map, pairs);
			return g;
		}

		static object Create(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && Array.IndexOf(s_Core, t) < 0; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
			return s_Fields[type] = list.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object value;
				if (Copy(f.GetValue(src), map, out value)) f.SetValue(dst, value);
			}
		}

		// A value type whose fields hold references that may need mapping.
		static bool Deep(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t.IsPointer) return false;
			bool deep;
			if (s_Deep.TryGetValue(t, out deep)) return deep;
			s_Deep[t] = false;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.FieldType != typeof(string) && (!f.FieldType.IsValueType || Deep(f.FieldType))) deep = true;
			return s_Deep[t] = deep;
		}

		// False: the type is not one Unity copies (delegates, System collections other than List, plain unserializable classes); the copy keeps its own value.
		static bool Copy(object value, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null || value is string || value is Delegate) return !(value is Delegate);
			Type t = value.GetType();
			object mapped;
			if (value is Object)
			{
				if (map.TryGetValue(value, out mapped)) result = mapped;
				return true;
			}
			if (t.IsValueType)
			{
				if (Deep(t)) CopyFields(value, value, map);
				return true;
			}
			if (map.TryGetValue(value, out mapped)) { result = mapped; return true; }
			bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
			if ((t.IsArray || list) && typeof(Delegate).IsAssignableFrom(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0])) return false;
			if (t.IsArray)
			{
				Array a = (Array)value, copy = (Array)a.Clone();
				map[value] = copy;
				if (a.Rank == 1)
					for (int i = 0; i < a.Length; i++) { object e; if (Copy(a.GetValue(i), map, out e)) copy.SetValue(e, i); }
				result = copy;
				return true;
			}
			if (list)
			{
				IList items = (IList)value, copy = (IList)Activator.CreateInstance(t, items.Count);
				map[value] = copy;
				foreach (object item in items) { object e; copy.Add(Copy(item, map, out e) ? e : item); }
				result = copy;
				return true;
			}
			bool system = t.Namespace != null && t.Namespace.StartsWith("System");
			if (system || !(t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly)) return false;
			object obj = Create(t);
			map[value] = obj;
			CopyFields(value, obj, map);
			result = obj;
			return true;
		}
	}
}
