// What the Unity player does for the game: registers the scenes and assets, loads scene 1,
// runs frames, and carries out the typed commands (wait, press, hold, release, pad, mouse, click, screen, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class UnityPlayer
{
	public const float FrameTime = 1f / 60f;

	public static void Start()
	{
		Engine.Reset();
		Scenes.Register();
		Engine.LoadScene(1);
	}

	public static void Wait(float seconds)
	{
		for (int frames = Mathf.RoundToInt(seconds / FrameTime); frames > 0 && !Engine.QuitRequested; frames--)
			Engine.Step();
	}

	public static void Quit()
	{
		Engine.Quit();
	}

	public static bool Run(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		switch (words[0])
		{
			case "wait":
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "press":
				Key(words[1], true);
				Wait(FrameTime);
				Key(words[1], false);
				Wait(FrameTime);
				break;
			case "hold":
				Key(words[1], true);
				break;
			case "release":
				Key(words[1], false);
				break;
			case "pad":
				Pad(int.Parse(words[1]), words[2], words[3]);
				break;
			case "mouse":
				Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f);
				break;
			case "click":
				Click(string.Join(" ", words.Skip(1)));
				break;
			case "screen":
				Console.Write(Screen());
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
		return true;
	}

	static void Key(string name, bool down)
	{
		Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true), down);
	}

	static void Pad(int number, string action, string controlName)
	{
		InputDevice pad = InputManager.AttachPad(number);
		InputControlType control = (InputControlType)Enum.Parse(typeof(InputControlType), controlName, true);
		if (action == "press")
		{
			pad.SetControl(control, true);
			Wait(FrameTime);
			pad.SetControl(control, false);
			Wait(FrameTime);
		}
		else
			pad.SetControl(control, action == "hold");
	}

	public static bool Click(string name)
	{
		Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name && b.interactable);
		if (button == null)
		{
			Console.WriteLine("click: no active, interactable Button named " + name);
			return false;
		}
		EventSystem events = EventSystem.current;
		if (events == null || !events.enabled)
		{
			Console.WriteLine("click: the EventSystem takes no clicks now");
			return false;
		}
		events.SetSelectedGameObject(button.gameObject);
		button.Press();
		Wait(FrameTime);
		return true;
	}

	public static string Screen()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("scene " + Application.loadedLevel + " (" + (Scene)Application.loadedLevel + "), state " + (GameManager.Instance == null ? "none" : GameManager.Instance.CurrentGameState.ToString()) + ", " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + (UnityEngine.Screen.fullScreen ? " full screen" : " windowed"));
		foreach (GameObject root in Engine.RootObjects)
			AppendTexts(root.transform, root.name, text);
		return text.ToString();
	}

	static void AppendTexts(Transform t, string path, StringBuilder text)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		// A faded-out group (its fade animation is not drawn here): neither interactable nor blocking.
		CanvasGroup group = t.GetComponent<CanvasGroup>();
		if (group != null && !group.interactable && !group.blocksRaycasts)
			return;
		Text label = t.GetComponent<Text>();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
			text.AppendLine(path + ": " + label.text.Replace("\n", " / "));
		for (int i = 0; i < t.childCount; i++)
			AppendTexts(t.GetChild(i), path + "/" + t.GetChild(i).name, text);
	}
}
