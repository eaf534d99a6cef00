// Stand-in for UnityEngine.Application, Resources, PlayerPrefs, Debug, Input, KeyCode, Cursor (Unity engine, not available here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer }

	public sealed class Application
	{
		internal static string s_DataPath;

		public static string dataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					s_DataPath = Environment.GetEnvironmentVariable("PROGRAM_DATA");
					if (string.IsNullOrEmpty(s_DataPath)) s_DataPath = Path.Combine(Directory.GetCurrentDirectory(), "Program_Data");
					s_DataPath = Path.GetFullPath(s_DataPath);
					Directory.CreateDirectory(s_DataPath);
				}
				return s_DataPath;
			}
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static void LoadLevel(int index) { LoadLevelAsync(index); }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			Engine.pendingLevel = index;
			Engine.pendingLoad = new AsyncOperation();
			return Engine.pendingLoad;
		}
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public sealed class Resources
	{
		internal static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

		public static void Register(string path, Object asset) { s_Assets.Add(new KeyValuePair<string, Object>(path.Trim('/'), asset)); }

		static object As(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset)) return asset;
			GameObject go = asset as GameObject;
			return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}
		static List<object> Find(string path, Type type, bool folder)
		{
			path = path.Trim('/');
			List<object> found = new List<object>();
			foreach (KeyValuePair<string, Object> a in s_Assets)
			{
				bool match = string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase)
					|| folder && (path.Length == 0 || a.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase));
				object o = match ? As(a.Value, type) : null;
				if (o != null) found.Add(o);
			}
			return found;
		}

		public static T Load<T>(string path) where T : Object
		{
			List<object> found = Find(path, typeof(T), false);
			return found.Count > 0 ? (T)found[found.Count - 1] : null;
		}
		public static Object[] LoadAll(string path) { return Find(path, typeof(Object), true).ConvertAll(o => (Object)o).ToArray(); }
		public static T[] LoadAll<T>(string path) where T : Object { return Find(path, typeof(T), true).ConvertAll(o => (T)o).ToArray(); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	public sealed class PlayerPrefs
	{
		internal static Dictionary<string, int> s_Ints;
		static string FilePath { get { return Path.Combine(Application.dataPath, "playerprefs.txt"); } }

		static Dictionary<string, int> Ints
		{
			get
			{
				if (s_Ints != null) return s_Ints;
				s_Ints = new Dictionary<string, int>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.LastIndexOf('\t');
						int value;
						if (tab > 0 && int.TryParse(line.Substring(tab + 1), out value)) s_Ints[line.Substring(0, tab)] = value;
					}
				return s_Ints;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int value; return Ints.TryGetValue(key, out value) ? value : defaultValue; }
		public static void SetInt(string key, int value)
		{
			Ints[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in s_Ints) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public sealed class Debug
	{
		static void Write(object message)
		{
			Console.Out.WriteLine(message == null ? "Null" : message.ToString());
			Console.Out.Flush();
		}
		public static void Log(object message) { Write(message); }
		public static void LogWarning(object message) { Write(message); }
		public static void LogError(object message) { Write(message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public sealed class Cursor
	{
		public static bool visible { get; set; }
	}

	public sealed class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Now = new HashSet<KeyCode>(), s_Before = new HashSet<KeyCode>();

		public static void SetKey(KeyCode key, bool down) { if (down) s_Held.Add(key); else s_Held.Remove(key); }
		internal static void Clear() { s_Held.Clear(); s_Now.Clear(); s_Before.Clear(); mousePosition = Vector3.zero; }
		internal static void NextFrame()
		{
			s_Before = s_Now;
			s_Now = new HashSet<KeyCode>(s_Held);
		}

		public static bool GetKey(KeyCode key) { return s_Now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Now.Contains(key) && !s_Before.Contains(key); }
		// Screen pixels from the bottom left; host/ moves it.
		public static Vector3 mousePosition { get; set; }
	}

	public enum KeyCode
	{
		// Unity's numbers: code casts character codes to keys (48-57 digits, 97-122 letters).
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, LeftControl = 306,
		Mouse0 = 323, Mouse1, Mouse2
	}
}
