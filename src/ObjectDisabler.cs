/*
 * Deactivates its own GameObject, with its children, whenever DisableObject is called.
 */
using UnityEngine;

public class ObjectDisabler : MonoBehaviour {

	public void DisableObject()
	{
		gameObject.SetActive (false);
	}
}
