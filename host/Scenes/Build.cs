// Helpers for the scene builders: objects, components with their saved fields, texts, buttons, curves.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Build
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// A child of parent (or a root); under a prefab it is part of that asset.
	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go;
	}

	// Adds a component and sets its fields (private [SerializeField] ones too): name, value, name, value...
	public static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		return Set(go.AddComponent<T>(), fields);
	}

	public static T Set<T>(T target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2)
		{
			string name = (string)fields[i];
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, Fields | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					field.SetValue(target, fields[i + 1]);
					goto next;
				}
				PropertyInfo property = type.GetProperty(name, Fields | BindingFlags.DeclaredOnly);
				if (property != null && property.CanWrite)
				{
					property.SetValue(target, fields[i + 1]);
					goto next;
				}
			}
			throw new MissingFieldException(target.GetType().Name, name);
			next: ;
		}
		return target;
	}

	public static Text Label(GameObject parent, string name, string text = "")
	{
		Text label = Add<Text>(Obj(name, parent));
		label.text = text;
		return label;
	}

	// A Button wired as the scene wires it: target's method, with an optional fixed argument.
	public static Button Button(GameObject parent, string name, Object target, string method, object argument = null, string text = null)
	{
		GameObject go = Obj(name, parent);
		Add<Image>(go);
		Button button = Add<Button>(go);
		if (target != null)
			button.onClick.AddPersistentListener(target, method, argument);
		Label(go, "Text", text ?? name);
		return button;
	}

	// An Animation holding clips of the given names (each lasting length seconds).
	public static Animation Clips(GameObject go, float length, params string[] names)
	{
		Animation animation = go.AddComponent<Animation>();
		foreach (string name in names)
			animation.AddClip(new AnimationClip { name = name, length = length }, name);
		return animation;
	}

	// A curve through (time, value) pairs.
	public static AnimationCurve Curve(params float[] timesAndValues)
	{
		Keyframe[] keys = new Keyframe[timesAndValues.Length / 2];
		for (int i = 0; i < keys.Length; i++)
			keys[i] = new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1]);
		return new AnimationCurve(keys);
	}
}
