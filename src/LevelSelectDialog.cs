using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map's level dialog: the chosen level's title and its stars. Its Play button goes through
/// LevelsMenu.
/// </summary>
public class LevelSelectDialog : MonoBehaviour {

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private GameObject[] stars;

	public void ShowDialog(int levelId, int starCount)
	{
		// Level ids are zero-based, so id 0 is shown as "Level 1", as GameDialog does.
		titleText.text = "Level " + (levelId + 1);
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < starCount);
		}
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
