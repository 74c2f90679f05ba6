using UnityEngine;

/// <summary>
/// Opens when the moves run out. Continuing gives 5 more moves, paid like the +5 moves special:
/// a stocked one first, else coins at its price.
/// </summary>
public class ContinueDialog : MonoBehaviour {

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private GameController gameController;

	[SerializeField]
	private UISpecialsScript uiSpecialsScript;

	[SerializeField]
	private IAPDialog iapDialog;

	private Animator anim;

	void Awake()
	{
		anim = GetComponent<Animator>();
	}

	public void ShowDialog()
	{
		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);
		anim.SetTrigger("enter");
	}

	public void ContinueGame()
	{
		UpgradeData moves = DataManager.Instance.PlayerData.UpgradesData[0];
		bool hasStock = moves.Amount > 0;
		if (!hasStock && DataManager.Instance.PlayerData.Credits < moves.Price)
		{
			iapDialog.ShowDialog();
			return;
		}
		// Refused while the board is still settling; the player can press again.
		if (!gameController.CheckAddMoves())
		{
			return;
		}
		if (hasStock)
		{
			moves.Amount--;
			uiSpecialsScript.UpdateSpecialText(0);
		}
		else
		{
			DataManager.Instance.PlayerData.Credits -= moves.Price;
		}
		DataManager.Instance.InvalidateData();
		AudioManager.Instance.PlaySpecialMoves();
		gameController.ContinueGame();
		DismissDialog();
	}

	public void GiveUp()
	{
		DismissDialog();
		gameController.ShowGameOverDialog(false, true);
	}

	public void DismissDialog()
	{
		if (--PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
		anim.SetTrigger("exit");
	}
}
