/*
 * On Awake, marks its GameObject to survive scene loads instead of being destroyed with the scene.
 */
using UnityEngine;

public class KeepAliveScript : MonoBehaviour {

	void Awake() 
	{
		GameObject.DontDestroyOnLoad (gameObject);
	}
}
