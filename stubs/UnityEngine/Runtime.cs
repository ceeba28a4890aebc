// Stand-in for the Unity engine's services: Time, Input, Screen, Application, Debug, PlayerPrefs (kept
// in a file under persistentDataPath) and Resources (TextAssets read from the Resources folder; art,
// prefabs, materials and sounds are blank placeholders of the asked type, named after the path).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Time, Input and Screen are static fields the host writes; Input keeps one frame of keys,
	/// click and touches until EndFrame clears them, and PlayerPrefs loads its escaped,
	/// tab-separated pairs on first use, flushing and reloading whenever persistentDataPath
	/// changes.
	/// </summary>
	public static class Time
	{
		public static float time, deltaTime;
		public static float timeScale = 1f;
		public static int frameCount;
	}

	public enum KeyCode { None, Escape }
	public struct Touch
	{
		public Vector2 position;
	}

	// Keys, mouse and touches are set by the host for one frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
		static bool mouseDown;
		static List<Touch> touches = new List<Touch>();

		/// <summary>
		/// Any string is simply looked up, unlike Unity, which throws for a key name it does not
		/// know.
		/// </summary>
		public static bool GetKeyDown(string key) { return down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(Name(key)); }
		public static bool GetKeyUp(string key) { return up.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		static string Name(KeyCode key) { return key.ToString().ToLowerInvariant(); }
		public static void PressKey(string key) { down.Add(key); }
		public static void ReleaseKey(string key) { up.Add(key); }
		public static void Click(Vector2 screenPoint) { mousePosition = screenPoint; mouseDown = true; }
		public static void SetTouches(params Vector2[] points)
		{
			touches.Clear();
			for (int i = 0; i < points.Length; i++) touches.Add(new Touch { position = points[i] });
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); mouseDown = false; touches.Clear(); }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public static class Application
	{
		// The folder that holds Resources (src/ of this project), and a writable folder for the save.
		public static string dataPath = FindDataPath();
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-save");
		public static string loadedLevelName = "";

		public static void LoadLevel(string name) { EngineHost.PendingLevel = name; }
		public static void Quit() { EngineHost.QuitRequested = true; }

		static string FindDataPath()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return Path.Combine(d.FullName, "src");
			return AppContext.BaseDirectory;
		}
	}

	public static class Debug
	{
		public static Action<string> Output = Console.WriteLine;
		public static void Log(object message) { Output(message == null ? "Null" : message.ToString()); }
		public static void LogException(Exception e) { Output("Exception: " + e); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null && loadedFrom == File_) return values;
				Save();
				values = new Dictionary<string, string>();
				loadedFrom = File_;
				if (File.Exists(File_))
					foreach (string line in File.ReadAllLines(File_))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}
		static bool dirty;
		// Writes the file; the engine loop calls it at the end of each frame where something changed.
		public static void Save()
		{
			if (!dirty) return;
			dirty = false;
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values) lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(loadedFrom, lines);
		}
		static void Set(string key, string value) { Values[key] = value; dirty = true; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { dirty |= Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); dirty = true; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}
	}

	public class TextAsset : Object
	{
		public string text;
		/// <summary>
		/// Re-encodes the text as UTF-8, unlike Unity, which gives the file's raw bytes, so binary
		/// .bytes content may not round-trip.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public static class Resources
	{
		// What a prefab holds beyond its placeholder art: filled by the host, by path prefix (longest wins).
		public static Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>();
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, null); }
		public static Object Load(string path, Type type)
		{
			string file = Path.Combine(Application.dataPath, "Resources", path);
			foreach (string ext in new[] { ".xml", ".txt", ".bytes" })
				if (File.Exists(file + ext) && (type == null || type == typeof(TextAsset)))
					return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ext) };
			if (type == typeof(TextAsset)) return null;
			// Unlike Unity, which returns null for a missing asset, a path not found as text gives
			// a cached placeholder unless a TextAsset was asked for.
			if (type == null) type = path.StartsWith("SOUND/") ? typeof(AudioClip) : path.Contains("Materials/") ? typeof(Material) : typeof(GameObject);
			string key = type.Name + ":" + path;
			if (loaded.TryGetValue(key, out Object asset) && asset != null) return asset;
			return loaded[key] = Placeholder(path, type);
		}

		static Object Placeholder(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type != typeof(GameObject)) { Object o = (Object)Activator.CreateInstance(type); o.name = name; return o; }
			EngineHost.MakingAsset = true;
			try
			{
				GameObject go = new GameObject(name);
				go.AddComponent<Renderer>();
				string best = null;
				foreach (string prefix in Prefabs.Keys)
					if (path.StartsWith(prefix) && (best == null || prefix.Length > best.Length)) best = prefix;
				if (best != null) Prefabs[best](go);
				return go;
			}
			finally { EngineHost.MakingAsset = false; }
		}
	}
}
