// Social login stand-in (SPFacebook plug-in and SDK): the plug-in's singleton base for behaviours.
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T current;

	/// <summary>
	/// Made on first use, and again once the previous one was destroyed: a new game object named
	/// after T, kept when a scene loads.
	/// </summary>
	public static T instance
	{
		get
		{
			if (current == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				current = go.AddComponent<T>();
				DontDestroyOnLoad(go);
			}
			return current;
		}
	}

	/// <summary>
	/// The live instance, or null when there is none; never makes one.
	/// </summary>
	internal static T Existing
	{
		get { return current == null ? null : current; }
	}
}
