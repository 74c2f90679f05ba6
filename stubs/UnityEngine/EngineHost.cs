// Engine stand-in: the host class, not engine API. Through it the start program and the tests do
// the host's part: register and load scenes, mark prefab assets, set folders and platform, run
// frames, feed input, send application events and read what the engine recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static readonly List<string> SoundsStarted = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> AndroidCalls = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;

		/// <summary>
		/// Where log lines go besides Errors; the start program prints them.
		/// </summary>
		public static Action<string, string> LogWriter;

		private static string resourcesFolder;

		/// <summary>
		/// Where Resources.Load reads files; by default Resources/ beside the running program.
		/// </summary>
		public static string ResourcesFolder
		{
			get { return resourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { resourcesFolder = value; }
		}

		public static string PersistentDataPath
		{
			get { return Application.persistentDataPath; }
			set
			{
				Application.persistentDataPath = value;
				PlayerPrefs.Forget();
			}
		}

		public static RuntimePlatform Platform
		{
			get { return Application.platform; }
			set { Application.platform = value; }
		}

		internal static void Write(string level, object message)
		{
			string text = Convert.ToString(message);
			if (level == "error" || level == "exception") Errors.Add(text);
			if (LogWriter != null) LogWriter(level, text);
		}

		/// <summary>
		/// Destroys every object and forgets scenes, resources, time, input and records, for a
		/// fresh test. Folders and platform are kept.
		/// </summary>
		public static void Reset()
		{
			Engine.Reset();
			Resources.registered.Clear();
			PlayerPrefs.Forget();
			Time.time = 0;
			Time.deltaTime = 0;
			Input.touches = new Touch[0];
			Input.keysDown.Clear();
			Input.lastMousePosition = Vector3.zero;
			SoundsStarted.Clear();
			OpenedUrls.Clear();
			AndroidCalls.Clear();
			Errors.Clear();
			QuitRequested = false;
		}

		public static void RegisterScene(int index, Action build) { Engine.scenes[index] = build; }

		/// <summary>
		/// Builds the scene at once; Application.LoadLevelAsync does the same at the end of a frame.
		/// </summary>
		public static void LoadScene(int index)
		{
			Engine.pendingScene = index;
			Engine.EndOfFrame();
		}

		/// <summary>
		/// Marks a hierarchy as a prefab asset: it gets no messages and is not found by Find, and
		/// Instantiate turns it into a live object.
		/// </summary>
		public static void MarkAsset(GameObject root)
		{
			foreach (GameObject go in Engine.Subtree(root))
			{
				go.isAsset = true;
				Engine.liveObjects.Remove(go);
			}
		}

		/// <summary>
		/// Builds a prefab asset: no messages while it is built, then marked as an asset.
		/// </summary>
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			bool wasLoading = Engine.loading;
			Engine.loading = true;
			GameObject root;
			try
			{
				root = build();
			}
			finally
			{
				Engine.loading = wasLoading;
			}
			MarkAsset(root);
			return root;
		}

		public static void RegisterResource(string path, Object asset) { Resources.registered[path] = asset; }

		/// <summary>
		/// Adds a listener as a scene sets it: a method called by name, with an optional fixed
		/// argument.
		/// </summary>
		public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName, object argument = null)
		{
			unityEvent.AddPersistent(target, methodName, argument);
		}

		/// <summary>
		/// When the trigger is set, the method is called on the object's scripts, as a clip's event
		/// would.
		/// </summary>
		public static void AddAnimationEvent(Animator animator, string trigger, string methodName)
		{
			animator.events.Add(new Animator.AnimationEvent { trigger = trigger, method = methodName });
		}

		/// <summary>
		/// This frame's touches; they hold until the next call.
		/// </summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.lastMousePosition = Input.mousePosition;
			Input.touches = touches;
		}

		public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

		/// <summary>
		/// One frame; keys pressed for it are released after.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Engine.Step(deltaTime);
			Input.keysDown.Clear();
		}

		public static void Run(float seconds, float frameTime = 1f / 60f)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
			for (int i = 0; i < frames && !QuitRequested; i++) Step(frameTime);
		}

		public static void SendApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

		public static void SendApplicationFocus(bool focused) { Engine.Broadcast("OnApplicationFocus", focused); }

		/// <summary>
		/// A finger pressed and lifted on a button or toggle: its pointer handlers, then its click
		/// when it is interactable. An exception in a handler is logged, as the event system does.
		/// </summary>
		public static void Click(Selectable target)
		{
			try
			{
				PointerEventData data = new PointerEventData(null) { position = target.transform.position };
				foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
				foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
				if (!target.interactable || !target.isActiveAndEnabled) return;
				if (target is Button) ((Button)target).onClick.Invoke();
				else if (target is Toggle) ((Toggle)target).isOn = !((Toggle)target).isOn;
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// The live objects, in the order they were made.
		/// </summary>
		public static IEnumerable<GameObject> LiveObjects { get { return Engine.liveObjects.Where(o => o.IsLive).ToArray(); } }
	}
}
