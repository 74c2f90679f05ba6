// Engine stand-in (UnityEngine): time, input, application, preferences, resources, logging,
// attributes and the Android bridge, all driven and recorded by the host class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public static class Time
	{
		/// <summary>
		/// Seconds at the start of this frame; advanced by the host.
		/// </summary>
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public float deltaTime { get; set; }
	}

	/// <summary>
	/// The host sets this frame's touches and keys. As on a phone, the mouse follows the first
	/// touch.
	/// </summary>
	public static class Input
	{
		internal static Touch[] touches = new Touch[0];
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static Vector3 lastMousePosition;

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static Vector3 mousePosition
		{
			get { return touches.Length > 0 ? (Vector3)touches[0].position : lastMousePosition; }
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && touches.Length > 0 && (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled);
		}

		/// <summary>
		/// "Mouse X" and "Mouse Y": how far the mouse moved since the last frame.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			Vector3 delta = mousePosition - lastMousePosition;
			return axisName == "Mouse X" ? delta.x : (axisName == "Mouse Y" ? delta.y : 0f);
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}

	public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

	public class AsyncOperation : YieldInstruction { }

	public static class Application
	{
		/// <summary>
		/// Set by the host.
		/// </summary>
		public static string persistentDataPath { get; internal set; }
		public static RuntimePlatform platform { get; internal set; }

		static Application()
		{
			persistentDataPath = Path.Combine(AppContext.BaseDirectory, "data");
			platform = RuntimePlatform.Android;
		}

		/// <summary>
		/// At the end of the frame the live objects not kept on load are destroyed and the scene
		/// registered under that index is built.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(int index)
		{
			Engine.pendingScene = index;
			return new AsyncOperation();
		}

		public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }

		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	/// <summary>
	/// Kept in a file under persistentDataPath, written by Save, so it survives a restart.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> values;
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		private static Dictionary<string, int> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
						: new Dictionary<string, int>();
				}
				return values;
			}
		}

		internal static void Forget() { values = null; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	/// <summary>
	/// Loads, from the host's resources folder, a prefab the host registered under the path, a
	/// ScriptableObject from path.json (its "type" names the class) or an AudioClip from
	/// path.wav.
	/// </summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object asset;
			if (registered.TryGetValue(path, out asset)) return asset;
			string file = Path.Combine(EngineHost.ResourcesFolder, path);
			if (File.Exists(file + ".json"))
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
				{
					string typeName = doc.RootElement.GetProperty("type").GetString();
					Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
					ScriptableObject so = ScriptableObject.CreateInstance(type);
					Cloner.Fill(so, doc.RootElement);
					so.name = Path.GetFileName(path);
					return so;
				}
			}
			if (File.Exists(file + ".wav")) return AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(file + ".wav"));
			return null;
		}

		/// <summary>
		/// Nothing is held in memory beyond the caller's reference, so there is nothing to free.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Write("log", message); }
		public static void LogError(object message) { EngineHost.Write("error", message); }
		public static void LogException(Exception exception) { EngineHost.Write("exception", exception); }
	}

	/// <summary>
	/// The device stand-in: each call is recorded for the host as "Class.method(args)".
	/// </summary>
	public class AndroidJavaObject
	{
		protected readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Record("new " + className, args);
		}

		protected AndroidJavaObject(string className, bool record) { this.className = className; }

		public void Call(string methodName, params object[] args)
		{
			Record(className + "." + methodName, args);
		}

		public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
		{
			Record(className + "." + fieldName, new object[0]);
			return (T)new AndroidJavaObject(className + "." + fieldName, false);
		}

		private static void Record(string call, object[] args)
		{
			EngineHost.AndroidCalls.Add(call + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).className : Convert.ToString(a))) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false) { }
	}
}
