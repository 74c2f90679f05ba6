/*
 * Builds the level map when its scene starts. Each button's lock state and label come from episode
 * 0's saved levels, the wheel button follows the spin stock, and the player's marker is either
 * placed at LastLevelIndex or walked there. ShowLevelDialog stores selectedLevel, and
 * PlaySelectedLevel uses it after checking lives, before loading scene 2. The two picture
 * callbacks set the marker's image or add a friend's picture to a level button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map: one button per level, open or locked, with its stars; the player's marker at the last
/// open level and friends' pictures at theirs; the bonus wheel's button while a spin is left.
/// </summary>
public class LevelsMenu : MonoBehaviour {

	[SerializeField]
	private Button[] levelButtons;

	[SerializeField]
	private LevelSelectDialog levelSelectDialog;

	[SerializeField]
	private LivesDialog livesDialog;

	[SerializeField]
	private ProfilePicContainer playerMarker;

	[SerializeField]
	private GameObject friendPicPrefab;

	[SerializeField]
	private BonusWheel bonusWheel;

	[SerializeField]
	private GameObject wheelButton;

	private int selectedLevel;

	void Start()
	{
		PlayerLevelData[] levels = DataManager.Instance.PlayerData.Episodes[0].Levels;
		// The loop stops at the shorter of the two arrays, so extra buttons or extra saved levels
		// are left untouched.
		for (int i = 0; i < levelButtons.Length && i < levels.Length; i++)
		{
			levelButtons[i].interactable = !levels[i].IsLocked;
			// Index 2 with 2 stars is labelled "3 **", and a locked one "3 locked".
			// Session.ShowMap reads this text.
			levelButtons[i].GetComponentInChildren<Text>().text = (i + 1) + (levels[i].IsLocked ? " locked" : " " + new string('*', levels[i].Stars));
		}

		int timePassed, timeRemaining;
		bool hasMaxSpins;
		// This is called for its effect of adding the spins that have come due, so the button
		// below sees the current stock; its outputs are not used.
		DataManager.Instance.CheckAddWheelSpin(out timePassed, out timeRemaining, out hasMaxSpins);
		CheckWheelButton();
		// The button's visibility is checked again after each spin.
		bonusWheel.onSpinClickedEvent += CheckWheelButton;

		// CompleteLevel raises the flag when a new level opened: the marker walks there and the
		// level's dialog opens.
		if (DataManager.Instance.AnimateToLast)
		{
			DataManager.Instance.AnimateToLast = false;
			StartCoroutine(MoveMarker(DataManager.Instance.LastLevelIndex));
			ShowLevelDialog(DataManager.Instance.LastLevelIndex);
		}
		else
		{
			playerMarker.transform.position = levelButtons[DataManager.Instance.LastLevelIndex].transform.position;
		}
	}

	private IEnumerator MoveMarker(int levelId)
	{
		// The walk starts at the previous level's button. For level 0 the start and end are the
		// same button.
		Vector3 start = levelButtons[Mathf.Max(0, levelId - 1)].transform.position;
		Vector3 end = levelButtons[levelId].transform.position;
		float startTime = Time.time;
		while (Time.time - startTime < 1f)
		{
			// The elapsed time is used directly as the lerp fraction, so the walk takes one
			// second; at 0.5 seconds the marker is halfway.
			playerMarker.transform.position = Vector3.Lerp(start, end, Time.time - startTime);
			yield return null;
		}
		// The loop's last frame can stop short, so the marker is snapped onto the end.
		playerMarker.transform.position = end;
	}

	private void CheckWheelButton()
	{
		wheelButton.SetActive(DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.WheelSpin].Amount > 0);
	}

	public void ShowLevelDialog(int levelId)
	{
		selectedLevel = levelId;
		levelSelectDialog.ShowDialog(levelId, DataManager.Instance.PlayerData.Episodes[0].Levels[levelId].Stars);
	}

	/// <summary>
	/// Checks lives as GameDialog.RePlayCurrentLevel does; with none left the lives dialog opens.
	/// </summary>
	public void PlaySelectedLevel()
	{
		int timePassed, nextLifeIn;
		bool hasMaxLives;
		// Lives that have regenerated are added before the stock is read.
		DataManager.Instance.CheckAddLives(out timePassed, out nextLifeIn, out hasMaxLives);
		if (DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Amount <= 0)
		{
			livesDialog.ShowDialog();
			return;
		}
		// The level is set in DataManager before scene 2 loads and reads it.
		DataManager.Instance.PlayLevel(0, selectedLevel, true);
		Application.LoadLevelAsync(2);
	}

	public void DismissGameDialog()
	{
		levelSelectDialog.DismissDialog();
	}

	public void OnUserImageLoaded(Texture2D picture)
	{
		SetPicture(playerMarker, picture);
	}

	public void OnFriendsPicLoaded(FacebookUserInfo user, int level, Texture2D picture)
	{
		GameObject pic = Instantiate(friendPicPrefab);
		pic.SetActive(true);
		pic.name = user.name;
		// Clamping puts a friend whose level lies beyond the map on the last button, and a
		// negative level on the first.
		pic.transform.SetParent(levelButtons[Mathf.Clamp(level, 0, levelButtons.Length - 1)].transform, false);
		SetPicture(pic.GetComponent<ProfilePicContainer>(), picture);
	}

	private void SetPicture(ProfilePicContainer container, Texture2D picture)
	{
		// The sprite covers the whole texture, with its pivot at the centre.
		container.picImage.sprite = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
	}
}
