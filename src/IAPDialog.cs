using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

/// <summary>
/// The coin shop. Each purchase goes through the store's billing; only a paid one gives the coins
/// or the pro package.
/// </summary>
public class IAPDialog : MonoBehaviour {

	public const string PRO_PACKAGE_ID = "pro_package";

	private static readonly string[] coinPackIds = { "coins_pack_small", "coins_pack_medium", "coins_pack_large" };

	private static readonly int[] coinPackAmounts = { 100, 300, 1000 };

	[SerializeField]
	private GameObject dialogBg;

	[SerializeField]
	private Text coinsText;

	public void ShowDialog()
	{
		if (gameObject.activeInHierarchy) return;

		coinsText.text = string.Empty + DataManager.Instance.PlayerData.Credits;
		PauseDialog.NoDialogs++;
		dialogBg.SetActive(true);
		gameObject.SetActive(true);
		GetComponent<Animator>().SetTrigger("enter");
	}

	public void BuyCoins(int pack)
	{
		if (StoreInventory.BuyItem(coinPackIds[pack]))
		{
			DataManager.Instance.PlayerData.Credits += coinPackAmounts[pack];
			DataManager.Instance.InvalidateData();
			coinsText.text = string.Empty + DataManager.Instance.PlayerData.Credits;
		}
	}

	/// <summary>
	/// Pro removes the ads; the store keeps the package so a restore can give it back.
	/// </summary>
	public void BuyPro()
	{
		if (StoreInventory.BuyItem(PRO_PACKAGE_ID))
		{
			StoreInventory.GiveItem(PRO_PACKAGE_ID, 1);
			DataManager.Instance.MakePro();
		}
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
