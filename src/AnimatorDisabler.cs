/*
 * Switches off this GameObject's Animator when DisableAnimator is called; with no Animator
 * attached, the call throws.
 */
using UnityEngine;

public class AnimatorDisabler : MonoBehaviour {

	public void DisableAnimator()
	{
		GetComponent<Animator> ().enabled = false;
	}
}
