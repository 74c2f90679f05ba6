/*
 * Shows and hides the map's intro. It counts itself in PauseDialog.NoDialogs, and the shared
 * background is hidden only when that count drops to zero.
 */
using UnityEngine;

/// <summary>
/// The map's how-to-play intro.
/// </summary>
public class IntroDialog : MonoBehaviour {

	[SerializeField]
	private GameObject dialogBg;

	public void ShowDialog()
	{
		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);
		GetComponent<Animator>().SetTrigger("enter");
	}

	public void DismissDialog()
	{
		if (--PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
		GetComponent<Animator>().SetTrigger("exit");
	}
}
