/*
 * Drives the map screen through Game's session: level buttons and the level dialog, the lives
 * check, the bonus wheel, friends and requests, the leaderboard and the escape key. Social data is
 * written to social.json before Start and read back from that file to see what the game recorded.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The map: levels, the bonus wheel, friends and the escape key.
/// </summary>
public class MapTests : Game
{
	/// <summary>
	/// A level counts as open when its map button is interactable.
	/// </summary>
	private static bool Open(int level) { return GameObject.Find("Level" + level).GetComponent<Button>().interactable; }

	[Fact]
	public void LevelsShowOpenOrLockedWithTheirStarsAndPlayChecksLives()
	{
		Start();
		Data.PlayerData.Episodes[0].Levels[0].Stars = 2;
		Data.PlayerData.Episodes[0].Levels[1].IsLocked = false;
		Do("click PlayButton");
		// Level 1's two stars show in its label, and only levels unlocked in the player data are
		// open.
		Assert.Equal("1 **", Text("Level1Text"));
		Assert.True(Open(2));
		Assert.False(Open(3));

		Do("click Level1");
		Assert.Equal("Level 1", Text("LevelTitle"));
		Assert.True(Active("LevelStar2"));
		Assert.False(Active("LevelStar3"));

		// With Upgrades[6] at zero and LostLiveTime set to now, Play opens the lives dialog and no
		// level starts. With Upgrades[6] at one, Play starts level 1, whose Id is 0.
		Upgrades[6].Amount = 0;
		Data.PlayerData.LostLiveTime = Now;
		Do("click PlayLevelButton");
		Assert.True(Active("LivesDialog"));
		Assert.Null(Session.Find<GameController>());

		Upgrades[6].Amount = 1;
		Do("click LivesCloseButton", "click PlayLevelButton");
		Assert.NotNull(Session.Find<GameController>());
		Assert.Equal(0, Data.CurrentLevel.Id);
	}

	[Fact]
	public void TheWheelSpinsOnceADayAndGivesItsPrize()
	{
		Start();
		Do("click PlayButton", "click WheelButton", "click SpinButton", "wait 10");
		// After the spin, the wheel button is hidden and the spin button reads Collect. Collecting
		// then adds exactly one to the total held of upgrades 0 to 6.
		Assert.Equal(0, Upgrades[7].Amount);
		Assert.False(Active("WheelButton"));
		Assert.Equal("Collect", Text("SpinButtonText"));

		int owned = Enumerable.Range(0, 7).Sum(i => Upgrades[i].Amount);
		Do("click SpinButton");
		Assert.Equal(owned + 1, Enumerable.Range(0, 7).Sum(i => Upgrades[i].Amount));
		Assert.False(Active("BonusWheel"));

		// The jackpot pays 50 coins.
		EngineHost.LiveObjects.First(o => o.name == "BonusWheel").GetComponent<BonusWheel>().GivePowerUp(0, true);
		Assert.Equal(100, Data.PlayerData.Credits);

		// A last spin set one second more than a day ago brings the button back once the map opens
		// again.
		Data.SetLastWheelTime(Now - 86401);
		Do("key escape", "click PlayButton");
		Assert.True(Active("WheelButton"));
	}

	[Fact]
	public void FriendsGiveAndAskLivesShowOnTheMapAndRankOnTheLeaderboard()
	{
		// The extra request r4 makes three Send requests, r1, r2 and r4, alongside Ben's AskFor.
		Start(1, Social.Replace("\"AskFor\"}", "\"AskFor\"}, {\"id\": \"r4\", \"from\": \"f1\", \"to\": \"p1\", \"type\": \"Send\"}"));
		Do("click ConnectButton");
		Upgrades[6].Amount = 3;
		// Anna's level is known before the map opens, her picture is not.
		SPFacebook.instance.friends["f1"].QueryLevelAsFriend(false);
		Do("click PlayButton");
		string map = Show();
		Assert.Contains("friend picture Anna at Level4", map);
		Assert.Contains("friend picture Ben at Level2", map);

		// Three gifts with two lives missing: two are taken, the third waits; Ben's ask is answered.
		Do("click MessagesButton", "click RequestsCheckAllToggle", "click AcceptButton");
		Assert.Equal(5, Upgrades[6].Amount);
		Assert.True(Active("InviteFriendAcceptMessage"));
		// Gifts r1 and r2 were used and removed from social.json, while r4 stays. The only request
		// sent is the Send that answers Ben's AskFor.
		Assert.Equal(new[] { "Send to f2" }, SPFacebook.SentRequests);
		string social = File.ReadAllText(Path.Combine(Folder, "social.json"));
		Assert.DoesNotContain("\"r1\"", social);
		Assert.DoesNotContain("\"r2\"", social);
		Assert.Contains("\"r4\"", social);

		// The typed filter leaves only Anna, so the ask goes to f1.
		Do("click MessageOkButton", "click RequestsCloseButton", "click FriendsButton", "type SearchField an", "click FriendToggle", "click SendAskButton");
		Assert.Equal("AskFor to f1", SPFacebook.SentRequests.Last());

		Do("click LeaderBoardButton");
		// Ordering by the position label's text works here because every position is a single
		// digit.
		Assert.Equal("Anna Ben Pat", string.Join(" ", EngineHost.LiveObjects.Where(o => o.activeInHierarchy && o.GetComponent<LeaderBoardEntry>() != null)
			.OrderBy(o => ChildText(o, "EntryPosition")).Select(o => ChildText(o, "EntryName"))));
		// A friend's picture that arrives after the entries were built is shown too.
		EngineHost.LiveObjects.First(o => o.name == "LeaderBoardDialog").GetComponent<LeaderBoardDialog>().SetImage("f1", new Texture2D(50, 50) { name = "late" });
		GameObject anna = EngineHost.LiveObjects.First(o => o.activeInHierarchy && o.GetComponent<LeaderBoardEntry>() != null && ChildText(o, "EntryName") == "Anna");
		Assert.Equal("late", anna.transform.Cast<Transform>().Single(t => t.name == "EntryPicture").GetComponent<Image>().sprite.name);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AWonLevelIsSubmittedSoFriendsSeeThePlayersProgress()
	{
		Start(1, Social);
		Do("click ConnectButton");
		PlayLevel(5);
		Do("click IntroNextButton", "drag 1 2 up", "wait 2", "drag 3 1 right", "wait 12");
		// Winning the bonus level writes the player's level 5 and score 50 back into social.json.
		using (JsonDocument social = JsonDocument.Parse(File.ReadAllText(Path.Combine(Folder, "social.json"))))
		{
			JsonElement player = social.RootElement.GetProperty("player");
			Assert.Equal(5, player.GetProperty("level").GetInt32());
			Assert.Equal(50, player.GetProperty("score").GetSingle());
		}
	}

	/// <summary>
	/// Checks only direct children and returns null when none has that name.
	/// </summary>
	private static string ChildText(GameObject entry, string name)
	{
		foreach (Transform child in entry.transform)
			if (child.name == name) return child.GetComponent<Text>().text;
		return null;
	}

	[Fact]
	public void EscapeOnTheMapClosesTheTopDialogFirstThenGoesToTheMenu()
	{
		Start();
		Do("click PlayButton", "click Level1", "click SettingsButton");
		// Escape closes the settings bar first, then the level dialog, and finally leaves the map
		// for the main menu.
		Do("key escape");
		Assert.False(Active("SettingsBar"));
		Assert.True(Active("LevelSelectDialog"));
		Do("key escape");
		Assert.False(Active("LevelSelectDialog"));
		Assert.StartsWith("screen: map", Show());
		Do("key escape");
		Assert.StartsWith("screen: main menu", Show());
	}
}
