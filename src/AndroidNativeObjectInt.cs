/*
 * Wraps an Android Java plugin for Unity. The constructor looks up Unity's current activity, keeps
 * a class handle for className, and builds an instance of that class with the activity as its only
 * argument. The three handles are then exposed read-only.
 */
using UnityEngine;

public class AndroidNativeObjectInt {

	private AndroidJavaObject plugin;

	private AndroidJavaObject joActivity;

	private AndroidJavaClass classObject;

	public AndroidNativeObjectInt(string handlerObjectName, string className)
	{
		joActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		classObject = new AndroidJavaClass(className);
		// The Java class named by className needs a public constructor that takes the activity, or
		// this construction fails.
		plugin = new AndroidJavaObject(className, joActivity);
	}

	public AndroidJavaObject Plugin {
		get {
			return plugin;
		}
	}

	public AndroidJavaObject JoActivity {
		get {
			return joActivity;
		}
	}

	public AndroidJavaClass ClassObject {
		get {
			return classObject;
		}
	}
}
