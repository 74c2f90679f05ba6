using System;
using UnityEngine;

/// <summary>
/// Shown when a level needs a life and none is left: buy one with coins, or ask friends on the
/// map.
/// </summary>
public class LivesDialog : MonoBehaviour {

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private IAPDialog iapDialog;

	private Animator anim;

	public event Action OnHeartPurchased;

	public event Action OnDismissPurchased;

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

	public void BuyLife()
	{
		int price = DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.Lives].Price;
		if (DataManager.Instance.PlayerData.Credits < price)
		{
			iapDialog.ShowDialog();
			return;
		}
		DataManager.Instance.PlayerData.Credits -= price;
		DataManager.Instance.AddLife();
		if (OnHeartPurchased != null)
		{
			OnHeartPurchased();
		}
		DismissDialog();
	}

	/// <summary>
	/// The map opens the friends dialog when it sees ShowAskFriend.
	/// </summary>
	public void AskFriends()
	{
		InviteFriendDialog.ShowAskFriend = true;
		Application.LoadLevelAsync(1);
	}

	public void DismissDialog()
	{
		if (--PauseDialog.NoDialogs <= 0)
		{
			dialogBg.SetActive(false);
		}
		anim.SetTrigger("exit");
		if (OnDismissPurchased != null)
		{
			OnDismissPurchased();
		}
	}
}
