/*
 * Toggles the notification flag stored by DataManager and refreshes the button label from it;
 * Awake sets the label first. Show and dismiss adjust the shared PauseDialog counter, and restore
 * forwards to IABHandler.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsDialog : MonoBehaviour {

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private Button notificationButton;

	[SerializeField]
	private Text notificationButtonText;

	private Animator anim;

	void OnEnable()
	{

	}

	void Awake(){
		anim = GetComponent<Animator> ();
		CheckNotificationUi();
	}

	public void ToggleNotifications(){
		// The label is refreshed right after writing, so it always shows the stored flag.
		DataManager.SetNotificationFlag (!DataManager.HasNotificationFlag ());
		CheckNotificationUi ();
	}

	public void CheckNotificationUi(){
		if (DataManager.HasNotificationFlag ()) {
			notificationButtonText.text = "Notifications On";
		} else {
			notificationButtonText.text = "Notifications Off";
		}
	}

	public void ShowDialog()
	{
		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);
	}

	public void DismissDialog()
	{
		if (--PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
		anim.SetTrigger("exit");
	}

	public void RestorePurchases(){
		IABHandler.Instance.RestorePurchases ();
	}

}
