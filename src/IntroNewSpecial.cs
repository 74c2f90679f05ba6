using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Introduces a special, the frozen cells or the special level. While disableDismiss is set the
/// dialog stays open: the Next button's scene listener is DismissDialog, and UISpecialsScript
/// uses the button to step through several specials first.
/// </summary>
public class IntroNewSpecial : MonoBehaviour {

	public Button nextButton;

	public Text nextButtonText;

	public bool disableDismiss;

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Text descText;

	[SerializeField]
	private GameObject frozenOverlay;

	public void ShowDialog(Sprite icon, string desc, bool frozen, bool disableDismiss)
	{
		this.disableDismiss = disableDismiss;
		SetDialogInfo(icon, desc, frozen);
		Show();
	}

	/// <summary>
	/// Shows the special level's pattern grid in place of the icon.
	/// </summary>
	public void ShowDialog(GameObject grid, string desc, bool frozen)
	{
		disableDismiss = false;
		iconImage.gameObject.SetActive(false);
		grid.transform.SetParent(iconImage.transform.parent, false);
		descText.text = desc;
		frozenOverlay.SetActive(frozen);
		Show();
	}

	public void SetDialogInfo(Sprite icon, string desc, bool frozen)
	{
		iconImage.gameObject.SetActive(true);
		iconImage.sprite = icon;
		descText.text = desc;
		frozenOverlay.SetActive(frozen);
	}

	private void Show()
	{
		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);
		GetComponent<Animator>().SetTrigger("enter");
	}

	public void DismissDialog()
	{
		if (disableDismiss)
		{
			return;
		}
		if (--PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
		GetComponent<Animator>().SetTrigger("exit");
	}
}
