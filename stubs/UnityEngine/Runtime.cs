// Stand-ins for UnityEngine's coroutine values, Application, Debug, Time, PlayerPrefs, Input, Screen,
// SystemInfo and Resources (the Unity player is not rebuilt; this is what the game's code calls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal bool atEndOfFrame;
		internal int lastFrame;
		internal bool done;
		internal bool stopped;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal float until = -1f;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// Fixed at 1/60 of a second here, whatever timeScale or targetFrameRate hold; in Unity
		/// deltaTime is the measured time of the last frame, scaled by timeScale.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.WriteLog("log", message); }
		public static void LogWarning(object message) { Engine.WriteLog("warning", message); }
		public static void LogError(object message) { Engine.WriteLog("error", message); }
		public static void LogException(Exception e) { Engine.ReportException(e, "LogException"); }
		/// <summary>
		/// The context object is dropped in this stub; Unity uses it to point at that object in the
		/// editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	public static class Application
	{
		static string dataPath = Path.GetFullPath("playerdata");

		/// The data folder holding PlayerPrefs and persistentDataPath (the player's --data DIR).
		public static string DataFolder
		{
			get { return dataPath; }
			set { dataPath = Path.GetFullPath(value); PlayerPrefs.Reload(); }
		}

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(dataPath);
				// On the device the app's own files folder, /data/data/<package>/files, always exists; the package is
				// the folder above the data folder.
				try { Directory.CreateDirectory("/data/data/" + Path.GetFileName(Path.GetDirectoryName(dataPath)) + "/files"); }
				catch (UnauthorizedAccessException) { }
				return dataPath;
			}
		}
		public static string temporaryCachePath { get { string p = Path.Combine(dataPath, "cache"); Directory.CreateDirectory(p); return p; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>
		/// Starts at 60 here; in Unity the default is -1, which means the platform's default rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = 60;
		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }

		public static void OpenURL(string url)
		{
			// This stub only logs the URL; Unity opens it with the system's browser or handler.
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit() { Engine.Quit(); }
	}

	/// PlayerPrefs kept in one file of the data folder, between runs.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Reload() { values = null; }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}

		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)), Encoding.UTF8);
		}

		/// <summary>
		/// Every Set writes the whole file at once here; Unity keeps changes in memory until Save
		/// is called or the application quits.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }

		public static void SetString(string key, string value) { Set(key, "s:" + value); }

		static string Raw(string key, char kind)
		{
			return Values.TryGetValue(key, out string v) && v.Length >= 2 && v[0] == kind ? v.Substring(2) : null;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Raw(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// Input for one frame, as the player's commands set it.
	public static class Input
	{
		static readonly List<Touch> frameTouches = new List<Touch>();
		static readonly bool[] up = new bool[3];

		public static bool multiTouchEnabled { get; set; }

		public static int touchCount { get { return frameTouches.Count; } }
		public static Touch[] touches { get { return frameTouches.ToArray(); } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }

		public static bool GetMouseButtonUp(int button) { return up[button]; }

		/// Sets one touch for the next frame (the player's `touch` command).
		public static void SetTouch(TouchPhase phase, Vector2 position)
		{
			frameTouches.Clear();
			frameTouches.Add(new Touch { phase = phase, position = position });
		}

		/// One more finger in the same frame (a touch of several fingers).
		public static void AddTouch(TouchPhase phase, Vector2 position)
		{
			frameTouches.Add(new Touch { phase = phase, position = position });
		}

		/// A mouse button event for the next frame.
		public static void SetMouse(int button, bool pressed)
		{
			if (!pressed) up[button] = true;
		}

		internal static void EndFrame()
		{
			frameTouches.Clear();
			Array.Clear(up, 0, 3);
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public sealed class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	/// Resources/ beside the program: text and data files by path without extension.
	public static class Resources
	{
		static readonly string[] extensions = { ".txt", ".csv", ".bytes", ".json", ".xml", "" };

		internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject)) return Prefabs.Load(path);
			foreach (string ext in extensions)
			{
				string file = Path.Combine(Folder, path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// Returns an operation already marked done and unloads nothing; Unity frees unused assets
		/// over the course of the operation.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
