using UnityEngine;
using Soomla.Store;

/// <summary>
/// The global handler, kept across scenes on the main menu's object with SaveManager and AdScript.
/// Its Awake is the game's start: the save data is initialized there, once, before any scene
/// reads it.
/// </summary>
public class IABHandler : MonoBehaviour {

	public static IABHandler Instance;

	[SerializeField]
	private SaveManager saveManager;

	[SerializeField]
	private AdScript adScript;

	public AdScript AdScript {
		get {
			return adScript;
		}
	}

	void Awake()
	{
		// The main menu is built again each time it loads; the first handler stays.
		if (Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		saveManager.SyncFailAction = () => Debug.LogError("The cloud save failed");
		if (!DataManager.Instance.Initialized) {
			DataManager.Instance.Initialize();
		}
	}

	/// <summary>
	/// No analytics service is named anywhere, so progress goes to the log.
	/// </summary>
	public void LogLevel(int level)
	{
		Debug.Log("Level completed: " + level);
	}

	public void LogFacebook()
	{
		Debug.Log("Facebook login requested");
	}

	public void CheckLoadInterstetial()
	{
		if (!DataManager.Instance.HasPro() && !adScript.isInterstitialLoaded()) {
			adScript.LoadInterstetial();
		}
	}

	public void InitializeSavesWithFacebook(string token)
	{
		saveManager.InitWithFacebook(token);
	}

	public void LogOutCloud()
	{
		if (saveManager.IsInitiated) {
			saveManager.Clear();
		}
	}

	/// <summary>
	/// Owning the pro package again turns pro on; coins are consumables and are not restored.
	/// </summary>
	public void RestorePurchases()
	{
		StoreInventory.RestoreTransactions();
		if (!DataManager.Instance.HasPro() && StoreInventory.GetItemBalance(IAPDialog.PRO_PACKAGE_ID) > 0) {
			DataManager.Instance.MakePro();
		}
	}

	/// <summary>
	/// Local changes are pushed to the cloud when the app goes to the background, while the player
	/// is logged in.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus && SA_Singleton<SPFacebook>.instance.IsLoggedIn && saveManager.IsInitiated && DataManager.Instance.LocalPrefsCloudIndex > 0) {
			saveManager.SaveToDataset();
		}
	}
}
