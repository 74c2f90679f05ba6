/*
 * Drives the game through Start, scripted Do commands and PlayLevel, then checks the scene, the
 * saved data and what EngineHost recorded: sounds started, URLs opened, errors and quit requests.
 * Several tests call Start a second time after changing something, so their asserts show what was
 * loaded back from the save rather than what was kept in memory.
 */
using System.IO;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu: the start, settings, the social login, the rate dialog, the save file and the
/// audio.
/// </summary>
public class MenuTests : Game
{
	[Fact]
	public void TheGameStartsOnTheMainMenuWithItsSaveDataAndMusic()
	{
		Start();
		Assert.True(Data.Initialized);
		// The first start writes the save file into Folder under this name.
		Assert.True(File.Exists(Path.Combine(Folder, "info.dat")));
		Assert.Equal(new[] { "musicmenuormap" }, EngineHost.SoundsStarted);
		Assert.StartsWith("screen: main menu", Show());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SoundAndMusicSettingsPersistNotificationsToggleAndPurchasesRestore()
	{
		Start();
		Do("click SoundButton", "click MusicButton");
		// Restarting reloads the settings, so the off sprites and the silent start prove both
		// toggles were saved.
		Start();
		Assert.Equal("sound_off", GameObject.Find("SoundButton").GetComponent<Image>().sprite.name);
		Assert.Equal("music_off", GameObject.Find("MusicButton").GetComponent<Image>().sprite.name);
		Assert.Empty(EngineHost.SoundsStarted);

		// The notifications toggle is reached through the level map's settings dialog, and one
		// click turns the flag off.
		Do("click PlayButton", "click SettingsButton", "click SettingsDialogButton", "click NotificationsButton");
		Assert.False(DataManager.HasNotificationFlag());
		Assert.Equal("Notifications Off", Text("NotificationsButtonText"));

		Do("click RestoreButton");
		Assert.False(Data.HasPro());
		// Restore grants pro only once the store inventory holds a paid purchase, so the first
		// restore changes nothing.
		StoreInventory.MarkPaid(IAPDialog.PRO_PACKAGE_ID);
		StoreInventory.BuyItem(IAPDialog.PRO_PACKAGE_ID);
		Do("click RestoreButton");
		Assert.True(Data.HasPro());
	}

	[Fact]
	public void TheSocialLoginConnectsStartsTheCloudSaveAndDisconnects()
	{
		// Starting with Social makes the connect button available.
		Start(1, Social);
		Do("click ConnectButton");
		Assert.True(SPFacebook.instance.IsLoggedIn);
		Assert.False(Active("ConnectButton"));
		Assert.Equal("Disconnect", Text("ConnectPopUpButtonText"));
		Assert.True(Session.Find<SaveManager>().IsInitiated);

		Do("click ConnectPopUpButton");
		Assert.False(SPFacebook.instance.IsLoggedIn);
		Assert.True(Active("ConnectButton"));
		Assert.Equal("Connect", Text("ConnectPopUpButtonText"));
		// Logged out, a pause pushes nothing to the cloud.
		Data.RemoveLife();
		Do("pause on", "pause off");
		Assert.Empty(EngineHost.Errors);

		// Connecting again after a disconnect hides the button once more.
		Do("click ConnectButton");
		Assert.False(Active("ConnectButton"));
	}

	[Fact]
	public void FourOrFiveStarsOpenTheStorePageAndTheRateDialogCanCloseTheApp()
	{
		Start();
		// Three stars closes the dialog without opening any URL; four opens the store page.
		Do("click RateButton", "click RateStar3");
		Assert.Empty(EngineHost.OpenedUrls);
		Assert.False(Active("RateDialog"));

		Do("click RateButton", "click RateStar4");
		Assert.Equal(new[] { "market://details?id=com.example.puzzlegame" }, EngineHost.OpenedUrls);

		Do("click RateButton", "click RateQuitButton");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void ProgressSurvivesARestartAndASaveFileWithForeignTypesStartsAfresh()
	{
		Start();
		PlayLevel(5);
		// Two drags with waits finish level 5 with three stars, which must also unlock level 6.
		Do("click IntroNextButton", "drag 1 2 up", "wait 2", "drag 3 1 right", "wait 12");
		Start();
		Do("click PlayButton");
		Assert.Equal("5 ***", Text("Level5Text"));
		Assert.True(GameObject.Find("Level6").GetComponent<Button>().interactable);

		// A save holding types the loader does not expect is discarded, so progress resets and
		// level 2 is locked again.
		WriteForeignSave();
		Start();
		Do("click PlayButton");
		Assert.False(GameObject.Find("Level2").GetComponent<Button>().interactable);
	}

	[Fact]
	public void EachClipHasItsSourceAndTheSettingsAreCheckedWhenASoundStarts()
	{
		// With none in the scene, the first use makes one, with its sources.
		AudioManager.Instance.PlayButtonClick();
		Assert.Equal("clickmenu", EngineHost.SoundsStarted.Last());

		Start();
		// Sources are added in this fixed clip order, one per clip.
		Assert.Equal("musicmenuormap musicinplay clickmenu electricity gameoverfail gameoverpass help5moves helpboyeats helpchange2 newitemsaddedongrid"
			+ " sequenceremoved laser sweet tasty delicious Mmmmm sugarsweet candycane bomb chiocholatewheelanywin",
			string.Join(" ", GameObject.Find("AudioManager").GetComponents<AudioSource>().Select(s => s.clip.name)));

		// A cheer is not restarted while it plays; its clip lasts a second.
		AudioManager.Instance.PlayCheerText(0);
		Do("wait 0.5");
		AudioManager.Instance.PlayCheerText(0);
		Assert.Single(EngineHost.SoundsStarted, "sweet");
		// The elapsed time is now 0.5 + 0.6 = 1.1 s, past the one-second clip, so the next call
		// may restart it.
		Do("wait 0.6");
		AudioManager.Instance.PlayCheerText(0);
		Assert.Equal(2, EngineHost.SoundsStarted.Count(s => s == "sweet"));

		// Every crusher sound but the electric one is the laser.
		AudioManager.Instance.PlayCrusherEffectLaser();
		Assert.Equal("laser", EngineHost.SoundsStarted.Last());

		// Menu buttons click on press.
		Do("click RateButton");
		Assert.Contains("clickmenu", EngineHost.SoundsStarted);
		EngineHost.SoundsStarted.Clear();
		// With sound off, a menu click starts nothing.
		AudioManager.SetSoundOff();
		Do("click RateLaterButton");
		Assert.Empty(EngineHost.SoundsStarted);
	}
}
