/*
 * Hint dialog that hands off to the IAP dialog. ShowIapDialog shows that dialog and then dismisses
 * this one, adjusting the shared PauseDialog.NoDialogs count.
 */
using UnityEngine;

public class RemoveAdsHintDialog : MonoBehaviour {

	[SerializeField]
	private IAPDialog iapDialog;

	[SerializeField]
	private GameObject dialogBg;

	void Start () {
	
	}

	public void ShowIapDialog()
	{
		iapDialog.ShowDialog();
		DismissDialog();
	}

	public void ShowDialog()
	{
		PauseDialog.NoDialogs++;
		gameObject.SetActive(true);
		dialogBg.SetActive(true);
		gameObject.GetComponent<Animator>().SetTrigger("enter");
	}

	public void DismissDialog()
	{
		GetComponent<Animator>().SetTrigger("exit");
		// The shared background hides only when the count reaches zero.
		if ( --PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
	}
}
