/*
 * Shows a notice dialog, skipping the show while already active, and shares the PauseDialog
 * counter so the background hides only after the last dialog closes.
 */
using UnityEngine;

public class InviteFriendAcceptMessage : MonoBehaviour {

	[SerializeField]
	private GameObject dialogBg;
	
	Animator anim;

	void Awake() {
		anim = GetComponent<Animator>();
	}

	public void ShowDialog()
	{
		if (gameObject.activeInHierarchy) return;

		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);  
	}
	
	public void DismissDialog()
	{
		anim.SetTrigger("exit");
		if (--PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
	}
}
