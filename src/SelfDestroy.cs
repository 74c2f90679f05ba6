/*
 * Starts a timer whenever the object is enabled and, after lifetime seconds, either deactivates it
 * or destroys it. Re-enabling a deactivated object starts a full new wait.
 */
using System.Collections;
using UnityEngine;

public class SelfDestroy : MonoBehaviour {

	public bool OnlyDeactivate;
	public float lifetime;

	#region Monobehaviour Functions
	private void OnEnable()
	{
		// Deactivating the GameObject stops this coroutine, so a pending timer never fires for an
		// inactive object.
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive () {
		yield return new WaitForSeconds(lifetime);	
		
		if(OnlyDeactivate)
		{
			gameObject.SetActive(false);
			yield break;
		}
		GameObject.Destroy(this.gameObject);
	}
    #endregion
}
