/*
 * Checks lives, reminders, ads and purchases by driving the game with Start, PlayLevel and Do,
 * then reading Upgrades, Data and the EngineHost records of Android calls and ads shown;
 * Upgrades[6].Amount is read as the life count.
 */
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// Lives, the reminders, ads and purchases.
/// </summary>
public class ShopTests : Game
{
	[Fact]
	public void LosingQuittingOrPausingAStartedLevelCostsALifeAndWithNoneLeftTheyAreBoughtOrAsked()
	{
		Start();
		PlayLevel(2);
		// A pause before any move costs nothing; after a drag, pausing takes a life (5 to 4), and
		// resuming gives it back.
		Do("pause on", "pause off", "drag 1 1 right", "wait 1", "pause on");
		Assert.Equal(4, Upgrades[6].Amount);
		Do("pause off");
		Assert.Equal(5, Upgrades[6].Amount);
		Do("key escape", "click QuitLevelButton");
		Assert.Equal(4, Upgrades[6].Amount);

		Upgrades[6].Amount = 0;
		Do("click ReplayButton");
		Assert.True(Active("LivesDialog"));
		Do("click BuyLifeButton", "wait 1");
		// From the 50 credits of a fresh start, one life costs 12, leaving 38.
		Assert.Equal(38, Data.PlayerData.Credits);
		Assert.Equal(1, Upgrades[6].Amount);
		Assert.Equal("26", Text("MovesLeft"));

		Upgrades[6].Amount = 0;
		Do("click MenuButton", "click QuitLevelButton", "click ReplayButton", "click AskFriendsButton");
		Assert.True(Active("InviteFriendDialog"));
	}

	[Fact]
	public void LosingFocusSchedulesTheRemindersAndGainingItCancelsThem()
	{
		Start();
		Upgrades[6].Amount = 0;
		Data.PlayerData.LostLiveTime = Now - 700;
		Upgrades[7].Amount = 0;
		Data.SetLastWheelTime(Now - 1000);
		EngineHost.AndroidCalls.Clear();

		Do("focus off");
		const string plugin = "notifications.zenderio.com.notificationservice.NotificationHandler.";
		// With the life lost 700 s ago the reminder fires after 8300 s (9000 s in all); the wheel
		// reminder after 85400 s makes 86400 s since the last spin.
		Assert.Equal(new[] { plugin + "scheduleLifeNotificationAfter(8300000)", plugin + "scheduleWheelNotificationAfter(85400000)" }, EngineHost.AndroidCalls);
		Do("focus on");
		Assert.Equal(plugin + "cancelAllNotifications()", EngineHost.AndroidCalls.Last());

		DataManager.SetNotificationFlag(false);
		EngineHost.AndroidCalls.Clear();
		// With the notification flag off, losing or gaining focus makes no Android calls.
		Do("focus off", "focus on");
		Assert.Empty(EngineHost.AndroidCalls);
	}

	[Fact]
	public void AnAdFollowsTheSixthLevelOnForPlayersWithoutProAndPurchasesNeedPayment()
	{
		Start();
		Do("click NoAdsButton", "click RemoveAdsButton", "click BuyCoinsSmallButton", "click BuyProButton");
		// Without payment no purchase goes through; once paid, the small pack adds 100 credits.
		Assert.Equal(50, Data.PlayerData.Credits);
		Assert.False(Data.HasPro());
		StoreInventory.MarkPaid("coins_pack_small");
		Do("click BuyCoinsSmallButton");
		Assert.Equal(150, Data.PlayerData.Credits);

		PlayLevel(5);
		Do("click IntroNextButton", "click MenuButton", "click QuitLevelButton", "click ReplayButton", "wait 1", "click MenuButton", "click QuitLevelButton");
		// Level 5 shows no ad.
		Assert.Equal(0, Ads.InterstitialAd.ShownCount);

		PlayLevel(6);
		Do("click MenuButton", "click QuitLevelButton", "click ReplayButton", "wait 1", "click MenuButton", "click QuitLevelButton");
		// The replay asks for the next ad, so each end dialog shows one.
		Assert.Equal(2, Ads.InterstitialAd.ShownCount);

		Menu();
		StoreInventory.MarkPaid(IAPDialog.PRO_PACKAGE_ID);
		Do("click NoAdsButton", "click RemoveAdsButton", "click BuyProButton");
		Assert.True(Data.HasPro());
		PlayLevel(6);
		Do("click MenuButton", "click QuitLevelButton", "click ReplayButton", "wait 1", "click MenuButton", "click QuitLevelButton");
		// With pro, level 6 adds no ad and the count stays at 2.
		Assert.Equal(2, Ads.InterstitialAd.ShownCount);
	}
}
