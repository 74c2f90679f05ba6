/*
 * Tests of the data manager's rules, each starting from Data.Initialize in the constructor. Levels
 * are built with chosen fields to check star counts. Times are moved back against
 * Data.GetCurrentTime to check lives and wheel spins. NewProcess with Initialize reloads the save
 * file, and getPlayerDataToString with readPlayerDataFromString stands for the cloud copy.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// Stars, completing a level, lives and spins over time, the save file and the cloud copy.
/// </summary>
public class DataManagerTests : Fresh
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from freshly initialized
	/// data.
	/// </summary>
	public DataManagerTests()
	{
		Data.Initialize();
	}

	/// <summary>
	/// In seconds, as the 1800-second half hours and 86400-second day below show.
	/// </summary>
	private static int Now { get { return Data.GetCurrentTime(); } }

	[Fact]
	public void StarsComeFromTheFormulaTheTiersOrTheMovesOfABonusLevel()
	{
		// 20 moves and no crushers: 20 points are no star, 60 are three.
		Data.CurrentLevel = Level(("maxMoves", 20), ("noRows", (short)5), ("noCols", (short)5), ("starTiers", new float[0]));
		Assert.Equal(new short[] { 0, 1, 2, 3 }, new[] { Data.CalcStars(20), Data.CalcStars(32), Data.CalcStars(47), Data.CalcStars(60) });

		Data.CurrentLevel = Level(("maxMoves", 20), ("starTiers", new float[] { 100, 200, 300 }));
		// 50 falls short of the first tier, 250 lies between the second and third, and 300 meets
		// the third exactly, so reaching a tier earns it.
		Assert.Equal(new short[] { 0, 2, 3 }, new[] { Data.CalcStars(50), Data.CalcStars(250), Data.CalcStars(300) });

		// Moves used: 2 or fewer give three stars, more than 8 none.
		Data.CurrentLevel = Level(("maxMoves", 10), ("starTiers", new float[] { 8, 5, 2 }), ("isSpecialBonus", true));
		// The argument is moves left: 8 left of 10 is 2 used, giving three stars; 5 left is 5
		// used, giving two; 1 left is 9 used, giving none.
		Assert.Equal(new short[] { 3, 2, 0 }, new[] { Data.CalcStarsBonusLevel(8), Data.CalcStarsBonusLevel(5), Data.CalcStarsBonusLevel(1) });
		// Five bought moves are moves used too: 7 of 15 is one star.
		Data.AddedMoves = 5;
		Assert.Equal(1, Data.CalcStarsBonusLevel(8));
	}

	[Fact]
	public void CompletingALevelOpensTheNextAndStarsAndTopScoreOnlyRise()
	{
		PlayerLevelData[] levels = Data.PlayerData.Episodes[0].Levels;
		Data.PlayLevel(0, 0, true);
		Data.CurrentScore = 70;
		Assert.Equal(3, Data.CompleteLevel());
		Assert.False(levels[1].IsLocked);
		Assert.True(Data.AnimateToLast);
		Assert.Equal(1, Data.LastLevelIndex);

		Data.PlayLevel(0, 0, true);
		Data.CurrentScore = 25;
		// A weaker replay leaves the stored stars at 3 and the top score at 70.
		Assert.Equal(3, Data.CompleteLevel());
		Assert.Equal(3, levels[0].Stars);
		Assert.Equal(70f, levels[0].TopScore);

		// A level won with no score still gets one star.
		Data.PlayLevel(0, 1, true);
		Data.CurrentScore = 0;
		Assert.Equal(1, Data.CompleteLevel());

		Data.PlayLevel(0, 72, true);
		Data.CompleteLevel();
		// Only levels 0 to 2 are open, opened by the first two completions; completing level 72
		// adds none.
		Assert.Equal(3, Array.FindAll(levels, l => !l.IsLocked).Length);
	}

	[Fact]
	public void ALifeComesBackEveryHalfHourUpToFive()
	{
		int count, next;
		bool full;
		Data.RemoveLife();
		Data.RemoveLife();
		Data.RemoveLife();
		Assert.Equal(2, Upgrades[6].Amount);

		Data.PlayerData.LostLiveTime = Now - 1800;
		// Exactly one half hour back is not yet enough for a life.
		Assert.False(Data.CheckAddLives(out count, out next, out full));

		Data.PlayerData.LostLiveTime = Now - 2 * 1800 - 400;
		Assert.True(Data.CheckAddLives(out count, out next, out full));
		Assert.Equal(4, Upgrades[6].Amount);
		// The lost-life time moves forward by the two half hours spent, so the 400 spare seconds
		// count toward the next life; 401 allows for a clock tick.
		Assert.InRange(Now - Data.PlayerData.LostLiveTime, 400, 401);

		Data.PlayerData.LostLiveTime = Now - 10 * 1800;
		Data.CheckAddLives(out count, out next, out full);
		// Ten half hours would give ten lives, but the count stops at five.
		Assert.Equal(5, Upgrades[6].Amount);
		Assert.True(full);
	}

	[Fact]
	public void ASpinComesBackAfterADay()
	{
		int passed, remaining;
		bool full;
		Upgrades[7].Amount = 0;
		Data.SetLastWheelTime(Now - 100);
		Assert.False(Data.CheckAddWheelSpin(out passed, out remaining, out full));

		Data.SetLastWheelTime(Now - 86401);
		Assert.True(Data.CheckAddWheelSpin(out passed, out remaining, out full));
		Assert.Equal(1, Upgrades[7].Amount);
	}

	[Fact]
	public void TheSaveFileKeepsProgressAndAFileWithForeignTypesIsRefused()
	{
		Upgrades[3].Amount = 7;
		Data.InvalidateData();
		NewProcess();
		Data.Initialize();
		Assert.Equal(7, Upgrades[3].Amount);

		WriteForeignSave();
		NewProcess();
		Data.Initialize();
		// The foreign file is not loaded, so the data starts over: no upgrade, five lives.
		Assert.Equal(0, Upgrades[3].Amount);
		Assert.Equal(5, Upgrades[6].Amount);
	}

	[Fact]
	public void ACloudCopyWithMoreChangesWinsAnotherAccountResetsAndATieKeepsLocalData()
	{
		// A tie keeps the local data.
		Upgrades[3].Amount = 9;
		// With no InvalidateData between, this copy counts no more changes than the local data,
		// which is why reading it back changes nothing.
		string tie = Data.getPlayerDataToString();
		Upgrades[3].Amount = 0;
		Data.readPlayerDataFromString(tie);
		Assert.Equal(0, Upgrades[3].Amount);

		// More changes win.
		Upgrades[3].Amount = 4;
		Data.InvalidateData();
		string more = Data.getPlayerDataToString();
		NewProcess();
		// Deleting the save file makes the fresh local data count fewer changes than the copy.
		File.Delete(Path.Combine(Folder, "info.dat"));
		Data.Initialize();
		Data.readPlayerDataFromString(more);
		Assert.Equal(4, Upgrades[3].Amount);

		// Another account's copy resets local progress, even when it is not adopted.
		Data.PlayerData.LocalId = "other";
		Data.PlayerData.LocalChangesCounter = 0;
		string other = Data.getPlayerDataToString();
		NewProcess();
		Data.Initialize();
		Data.PlayerData.LocalId = "me";
		Data.PlayerData.Episodes[0].Levels[5].IsLocked = false;
		Data.readPlayerDataFromString(other);
		Assert.True(Data.PlayerData.Episodes[0].Levels[5].IsLocked);
		// The cloud index returns to 0 along with the reset.
		Assert.Equal(0, Data.LocalPrefsCloudIndex);
	}
}
