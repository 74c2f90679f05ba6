using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sells one more of an upgrade for its price in coins; with too few coins it opens the coin
/// shop.
/// </summary>
public class BuyItemDialog : MonoBehaviour {

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text descText;

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private IAPDialog iapDialog;

	private int itemId;

	private Action<int> onItemBought;

	/// <summary>
	/// isGameOver tells that the level has ended; the sale works the same either way.
	/// </summary>
	public void ShowDialog(Sprite icon, string title, string desc, int itemId, Action<int> callback, bool isGameOver)
	{
		this.itemId = itemId;
		onItemBought = callback;
		iconImage.sprite = icon;
		titleText.text = title;
		descText.text = desc;
		priceText.text = string.Empty + DataManager.Instance.PlayerData.UpgradesData[itemId].Price;

		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);
		GetComponent<Animator>().SetTrigger("enter");
	}

	public void BuyItem()
	{
		UpgradeData item = DataManager.Instance.PlayerData.UpgradesData[itemId];
		if (DataManager.Instance.PlayerData.Credits < item.Price)
		{
			iapDialog.ShowDialog();
			return;
		}
		DataManager.Instance.PlayerData.Credits -= item.Price;
		item.Amount++;
		DataManager.Instance.InvalidateData();
		if (onItemBought != null)
		{
			onItemBought(itemId);
		}
		DismissDialog();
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
