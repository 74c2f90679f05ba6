/*
 * Runs the end-of-level dialog. ShowDialog plays the pass or fail sound, shows the next button
 * only on a win, fills in score and title, reveals the stars one by one, and for non-pro players
 * past level index 4 shows or loads an interstitial ad. The stored win flag later decides whether
 * replaying needs a life. With no lives left after a loss, replay hands control to the lives
 * dialog through its events. Otherwise it restarts the level directly.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameDialog : MonoBehaviour
{
	[SerializeField]
	private UISpecialsScript uiSpecialsScript;
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text nextButtonText;
	[SerializeField]
	private GameObject nextButton;
	[SerializeField]
	private GameObject menuButton;
	[SerializeField]
	private GameObject replayButton;
	[SerializeField]
	private GameObject[] scoreStars;
	[SerializeField]
	private GameObject ScoreRibbon;
	[SerializeField]
	private GameObject DialogBg;
	[SerializeField]
	private Text textScore;
	private Animator anim;
	private bool hasWon;

	public Text LeveTitleText{get{return titleText;}}


	void Awake () 
	{
		anim = GetComponent<Animator>();	
	}

	public void ShowDialog(bool hasWon)
	{
		// Adds this dialog to the shared PauseDialog count of open dialogs.
		PauseDialog.NoDialogs++;
		if(hasWon)
		{
			AudioManager.Instance.PlayGameOverPass();
			nextButton.SetActive(true);
		}
		else
		{
			AudioManager.Instance.PlayGameOverFail();
			nextButton.SetActive(false);
		}
		// Kept so RePlayCurrentLevel can later tell a win from a loss.
		this.hasWon = hasWon;
		gameObject.SetActive(true);
		DialogBg.SetActive(true);
		anim.SetTrigger("enter");
		int starCount = DataManager.Instance.Stars;
		// Started by name so that starCount is passed as the argument. For example, 3 stars
		// animate stars 0, 1 and 2, 0.1 s apart.
		StartCoroutine("StarAnimCoroutine", starCount);
		textScore.text = "score: " + DataManager.Instance.CurrentScore;
		titleText.text = "Level " + (DataManager.Instance.CurrentLevel.Id + 1);
		AudioManager.Instance.StopGameMusic();

		// Level Id is zero-based, since the title shows Id + 1. Ads therefore begin at Id 5, which
		// is shown as "Level 6".
		if(!DataManager.Instance.HasPro() && DataManager.Instance.CurrentLevel.Id > 4)
		{
			if(IABHandler.Instance != null && IABHandler.Instance.AdScript != null)
			{
				if(IABHandler.Instance.AdScript.isInterstitialLoaded())
				{
					IABHandler.Instance.AdScript.ShowInterstitial();
				}
				else
				{
					IABHandler.Instance.AdScript.LoadInterstetial();
				}
			}
		}
	}

	public void RePlayCurrentLevel()
	{
		bool needLife = false;
		bool hasMaxLives;
		int timePassed, nextLifeIn;
		DataManager.Instance.CheckAddLives(out timePassed, out nextLifeIn, out hasMaxLives);

		IABHandler.Instance.CheckLoadInterstetial();

		// A win never needs a life. A loss needs one only when no lives are left.
		if(!hasWon && DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Amount <= 0)
		{
			needLife = true;
		}

		if(needLife)
		{
			// These handlers stay attached until RestartLevel or CloseDialog removes them.
			uiSpecialsScript.livesDialog.OnHeartPurchased += RestartLevel;
			uiSpecialsScript.livesDialog.OnDismissPurchased += CloseDialog;
			uiSpecialsScript.ShowLivesDialog();
		}
		else
		{
			RestartLevel();
		}

		AudioManager.Instance.PlayGameMusic();
	}

	public void CloseDialog()
	{
		// Removes both handlers so that a later replay does not attach duplicates.
		uiSpecialsScript.livesDialog.OnDismissPurchased -= CloseDialog;
		uiSpecialsScript.livesDialog.OnHeartPurchased -= RestartLevel;
	}

	public void RestartLevel()
	{
		uiSpecialsScript.livesDialog.OnHeartPurchased -= RestartLevel;

		DataManager.Instance.PlayLevel(DataManager.Instance.CurrentEpisode.Id, DataManager.Instance.CurrentLevel.Id, false);
		Application.LoadLevelAsync(2);
		anim.SetTrigger("exit");
	}

	public void ExitToMenu()
	{
		GameController.LoadMenu();
	}

	public void ShowBuyLivesDialog()
	{
		uiSpecialsScript.ShowBuyDialog((int)UpgradeType.Lives);
	}

	public void PlayNextLevel()
	{
		DataManager.Instance.PlayNextLevel();
		Application.LoadLevelAsync(1);
		anim.SetTrigger("exit");
	}

	IEnumerator StarAnimCoroutine(int starCount)
	{
		// starCount must not exceed scoreStars.Length, or the indexing throws.
		for(int i = 0; i < starCount; i++)
		{
			scoreStars[i].GetComponent<Animator>().SetTrigger("enter");
			yield return new WaitForSeconds(0.1f);
		}
	}
}
