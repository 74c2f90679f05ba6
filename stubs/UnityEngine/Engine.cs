// Engine stand-in (UnityEngine): the player loop behind the host class: messages, activation,
// coroutines, destruction at the end of the frame and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> liveObjects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static int pendingScene = -1;
		internal static int frameCount;

		/// <summary>
		/// While a scene is built, Awake and OnEnable wait until the whole scene exists.
		/// </summary>
		internal static bool loading;
		private static readonly List<GameObject> builtObjects = new List<GameObject>();

		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Register(GameObject go)
		{
			liveObjects.Add(go);
			if (loading) builtObjects.Add(go);
		}

		internal static void Reset()
		{
			foreach (GameObject go in liveObjects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			liveObjects.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			scenes.Clear();
			builtObjects.Clear();
			pendingScene = -1;
			frameCount = 0;
			loading = false;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo found;
			if (!methods.TryGetValue((type, name), out found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name);
				methods[(type, name)] = found;
			}
			return found;
		}

		/// <summary>
		/// Calls the message if the script has it; an exception is logged and the loop goes on, as
		/// in the engine.
		/// </summary>
		internal static void SendMessage(Component target, string message, params object[] args)
		{
			MethodInfo method = FindMethod(target.GetType(), message);
			if (method == null || method.GetParameters().Length != args.Length) return;
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static IEnumerable<GameObject> Subtree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToArray())
				foreach (GameObject go in Subtree(child.gameObject))
					yield return go;
		}

		internal static List<GameObject> ActiveSubtree(GameObject root)
		{
			return Subtree(root).Where(go => go.activeInHierarchy).ToList();
		}

		/// <summary>
		/// Sends Awake, OnEnable and OnDisable to the objects whose active state changed, and stops
		/// the coroutines of those that went inactive.
		/// </summary>
		internal static void ActiveChanged(List<GameObject> before, List<GameObject> after)
		{
			if (loading) return;
			foreach (GameObject go in before.Where(g => !after.Contains(g) && g.IsLive))
			{
				foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
					if (b.awakened && b.enabled) SendMessage(b, "OnDisable");
				foreach (Coroutine c in coroutines)
					if (c.owner.gameObject == go) c.stopped = true;
			}
			foreach (GameObject go in after.Where(g => !before.Contains(g) && g.IsLive))
				foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
					if (go.activeInHierarchy) Awaken(b);
		}

		internal static void Awaken(Behaviour b)
		{
			if (b.destroyed) return;
			if (!b.awakened)
			{
				b.awakened = true;
				SendMessage(b, "Awake");
			}
			if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) SendMessage(b, "OnEnable");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
			if (Advance(c)) coroutines.Add(c);
			return c;
		}

		/// <summary>
		/// Runs the body to its next yield; false once it has ended or was stopped.
		/// </summary>
		private static bool Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
			if (!more || c.stopped) return false;
			// Only WaitForSeconds delays the routine by time. Any other yielded value, a
			// WaitForEndOfFrame or a nested Coroutine included, resumes on the next frame in this
			// stub, whereas Unity waits for the end of the frame or for the nested coroutine to
			// finish.
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			c.resumeFrame = frameCount + 1;
			c.resumeTime = wait == null ? 0 : Time.time + wait.seconds;
			return true;
		}

		/// <summary>
		/// A frame here sends only Start, Update and OnPreRender besides stepping coroutines; Unity
		/// also sends FixedUpdate, LateUpdate and other loop messages, which this frame does not
		/// send.
		/// </summary>
		internal static void Step(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;

			List<Behaviour> behaviours = LiveBehaviours();
			foreach (Behaviour b in behaviours)
				if (!b.started && b.awakened && b.isActiveAndEnabled && !b.destroyed)
				{
					b.started = true;
					SendMessage(b, "Start");
				}
			foreach (Behaviour b in behaviours)
				if (b.started && b.isActiveAndEnabled && !b.destroyed) SendMessage(b, "Update");

			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.stopped || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					coroutines.Remove(c);
				}
				else if (frameCount >= c.resumeFrame && Time.time >= c.resumeTime && !Advance(c))
				{
					coroutines.Remove(c);
				}
			}

			foreach (Camera cam in behaviours.OfType<Camera>())
				if (cam.isActiveAndEnabled)
					foreach (Behaviour b in cam.gameObject.components.OfType<MonoBehaviour>().ToArray())
						SendMessage(b, "OnPreRender");

			EndOfFrame();
		}

		internal static List<Behaviour> LiveBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in liveObjects.ToArray())
				if (go.IsLive) list.AddRange(go.components.OfType<Behaviour>());
			return list;
		}

		internal static void Broadcast(string message, params object[] args)
		{
			foreach (Behaviour b in LiveBehaviours())
				if (b.isActiveAndEnabled && !b.destroyed) SendMessage(b, message, args);
		}

		internal static void EndOfFrame()
		{
			while (pendingDestroys.Count > 0)
			{
				Object[] batch = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			if (pendingScene >= 0)
			{
				int index = pendingScene;
				pendingScene = -1;
				foreach (GameObject go in liveObjects.ToArray())
					if (go.IsLive && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				LoadScene(index);
			}
		}

		/// <summary>
		/// Destroying here sends OnDisable but never OnDestroy, unlike Unity, which calls OnDestroy
		/// on each destroyed script that was awakened.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			GameObject go = o as GameObject;
			if (go == null)
			{
				Component c = (Component)o;
				Behaviour b = c as Behaviour;
				if (b != null && b.awakened && b.enabled && c.gameObject.activeInHierarchy) SendMessage(b, "OnDisable");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			List<GameObject> subtree = Subtree(go).ToList();
			foreach (GameObject g in subtree.Where(x => x.activeInHierarchy && x.IsLive))
				foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
					if (b.awakened && b.enabled) SendMessage(b, "OnDisable");
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			foreach (GameObject g in subtree)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
				liveObjects.Remove(g);
			}
		}

		internal static void LoadScene(int index)
		{
			Action build;
			if (!scenes.TryGetValue(index, out build))
			{
				Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings");
				return;
			}
			builtObjects.Clear();
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			AwakenAll(builtObjects.ToArray());
		}

		/// <summary>
		/// Awake and OnEnable for the active ones, parents before children, in the order they were
		/// made.
		/// </summary>
		internal static void AwakenAll(IEnumerable<GameObject> objects)
		{
			foreach (GameObject go in objects)
				if (go.IsLive && go.activeInHierarchy)
					foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
						if (go.activeInHierarchy) Awaken(b);
		}
	}
}
