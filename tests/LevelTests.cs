/*
 * Plays levels end to end through Game's command session. The map opens a level, drags and taps
 * change the board, and waits let animations finish before the UI text, the board and the engine's
 * records of sounds, errors and live objects are read. Fixed seeds such as Start(79) give each
 * level the same random board on every run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A level: dragging and patterns, winning, locks, crushers, the bonus level, specials, intros,
/// the continue dialog and the escape key.
/// </summary>
public class LevelTests : Game
{
	private static string Row(int row)
	{
		SymbolController[,] board = Board();
		return string.Join(" ", Enumerable.Range(1, Data.NoCols).Select(c => board[row, c].SpriteIndex));
	}

	/// <summary>
	/// Snapshots the whole board, with rows joined by " / ", for before-and-after comparisons.
	/// </summary>
	private static string Rows() { return string.Join(" / ", Enumerable.Range(1, Data.NoRows).Select(Row)); }

	private static List<string> Cells(System.Func<SymbolController, bool> test)
	{
		SymbolController[,] board = Board();
		List<string> cells = new List<string>();
		for (int r = 1; r <= Data.NoRows; r++)
			for (int c = 1; c <= Data.NoCols; c++)
				if (test(board[r, c])) cells.Add(r + ":" + c);
		return cells;
	}

	private static int ActiveTargets()
	{
		int count = 0;
		foreach (Transform child in GameObject.Find("ResultCenter1").transform)
			if (child.gameObject.activeSelf) count++;
		return count;
	}

	[Fact]
	public void ADraggedRowWrapsAndAFormedPatternClearsScoresAndRefills()
	{
		Start();
		PlayLevel(2);
		string[] row = Row(1).Split(' ');
		Do("drag 1 1 right");
		// A drag with no count moves the row by one cell: a five-cell row a b c d e becomes e a b
		// c d, which is what Skip(4) then Take(4) build. Level 2 starts with 26 moves, so one drag
		// leaves 25.
		Assert.Equal(string.Join(" ", row.Skip(4).Concat(row.Take(4))), Row(1));
		Assert.Equal("25", Text("MovesLeft"));

		Do(FindMoves());
		Do("wait 3");
		// After one pattern the score is 6 and two patterns are left. The board is refilled with
		// no gaps, and five target cells are shown again.
		Assert.Equal("6", Text("CurrentScore"));
		Assert.Equal("2", Text("LeftPatterns"));
		Assert.Empty(Cells(s => s == null));
		Assert.Equal(5, ActiveTargets());
		Assert.Contains("sequenceremoved", EngineHost.SoundsStarted);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WinningFliesLeftoverMovesIntoScoreSavesStarsAndOpensTheNextLevel()
	{
		Start();
		PlayLevel(2);
		// PlayPatterns returns the drags used, so 26 - moves were left when the last pattern
		// formed. The long wait lets those moves fly into the score, which must exceed three
		// points for each of them.
		int moves = PlayPatterns(3);
		Do("wait 15");
		Assert.True(Active("GameDialog"));
		Assert.True(Active("NextButton"));
		Assert.Equal("0", Text("MovesLeft"));
		PlayerLevelData level = Data.PlayerData.Episodes[0].Levels[1];
		Assert.True(level.TopScore > 3 * (26 - moves));
		Assert.Equal("score: " + level.TopScore, Text("GameDialogScore"));
		Assert.InRange(level.Stars, 1, 3);
		Assert.False(Data.PlayerData.Episodes[0].Levels[2].IsLocked);
		Assert.Contains("sweet", EngineHost.SoundsStarted);
		Assert.Single(EngineHost.SoundsStarted, s => s == "gameoverpass");
		// Every cell a leftover move cleared is gone, also where two blasts overlapped.
		Assert.DoesNotContain(EngineHost.LiveObjects, o => o.activeInHierarchy && o.GetComponent<SymbolController>() != null && !o.GetComponent<SymbolController>().Renderer.enabled);

		Do("click NextButton", "wait 1.5");
		Assert.Equal("Level 3", Text("LevelTitle"));
		Assert.Contains("player marker at Level3", Show());
	}

	[Fact]
	public void ALockBlocksItsRowAndColumnAMatchFreesItAndNewOnesComeWithTheRefill()
	{
		Start(79);
		PlayLevel(26);
		Do("click IntroNextButton");
		// Seed 79 gives level 26 a single lock at 6:5. Dragging its row 6 or its column 5 leaves
		// the board as it was.
		Assert.Equal(new[] { "6:5" }, Cells(s => s.IsLocked));
		string before = Rows();
		Do("drag 6 1 right", "wait 1", "drag 1 5 up", "wait 1");
		Assert.Equal(before, Rows());
		Assert.Equal("41", Text("MovesLeft"));

		// This drag forms a match that frees the lock, and the refill brings a new lock at 1:1.
		Do("drag 5 1 right 1", "wait 4");
		Assert.Equal(new[] { "1:1" }, Cells(s => s.IsLocked));
	}

	[Fact]
	public void ACrusherInAPatternClearsMoreCellsInAChain()
	{
		Start(30);
		PlayLevel(60);
		Do("click IntroNextButton");
		Assert.NotEmpty(Cells(s => s.HasCrusherExtras()));
		// Seed 30 gives two drags that form a pattern holding a crusher. The chain shows as a
		// score above 40 and at least three electricity or laser sounds.
		Do("drag 2 1 right 2", "drag 3 1 right 1", "wait 10");
		Assert.True(int.Parse(Text("CurrentScore")) > 40);
		Assert.True(EngineHost.SoundsStarted.Count(s => s == "electricity" || s == "laser") >= 3);
	}

	[Fact]
	public void ABorderCopyOfALockedCrusherCellKeepsItsLock()
	{
		Start(11);
		PlayLevel(60);
		Do("click IntroNextButton");
		SymbolController cell = Board()[1, 1];
		Assert.NotNull(cell.Extras);
		GameController game = Session.Find<GameController>();
		// The lock is set by hand, using an object from the game's own pool, before CheckSides
		// rebuilds the border copies.
		cell.IsLocked = true;
		cell.ExtrasLockObject = game.freezLocksPooler.GetPooledObject();
		cell.ExtrasLockObject.SetActive(true);

		game.CheckSides();

		// Row 1 is mirrored above the top row.
		Vector3 above = cell.transform.position + new Vector3(0, Data.NoRows, 0);
		// The copy is found by position alone, one board height above the cell. Single requires
		// exactly one active symbol at that spot.
		SymbolController copy = EngineHost.LiveObjects.Select(o => o.GetComponent<SymbolController>())
			.Single(s => s != null && s.gameObject.activeInHierarchy && Vector3.Distance(s.transform.position, above) < 0.1f);
		Assert.True(copy.IsLocked);
		Assert.True(copy.ExtrasLockObject != null && copy.ExtrasLockObject.activeSelf);
		Assert.Equal(cell.Extras.Count, copy.Extras.Count);
	}

	[Fact]
	public void ABonusLevelStartsFromItsLayoutAndIsWonByReachingTheEndLayout()
	{
		Start();
		PlayLevel(5);
		// The bonus level starts from its layout, so its rows can be checked literally, and it
		// shows BonusResults instead of Results.
		Assert.Equal("0 0 1 1", Row(1));
		Assert.Equal("2 0 3 3", Row(4));
		Assert.True(Active("BonusResults"));
		Assert.False(Active("Results"));

		Do("click IntroNextButton", "drag 1 2 up", "wait 2", "drag 3 1 right", "wait 12");
		Assert.Equal("score: 50", Text("GameDialogScore"));
		Assert.Equal(3, Data.PlayerData.Episodes[0].Levels[4].Stars);
	}

	[Fact]
	public void SpecialsChangeTheBoardAndWhenNoneIsLeftTheyAreBoughtWithCoins()
	{
		Start();
		// Gives one of each of the first six upgrades, so each special is used from stock rather
		// than bought.
		for (int i = 0; i < 6; i++) Upgrades[i].Amount = 1;
		Upgrades.AddedBonusesFlags[6] = true;
		PlayLevel(3);

		Do("click MovesSpecialButton", "wait 1");
		Assert.Equal("31", Text("MovesLeft"));
		Do("click SkipSpecialButton", "wait 2");
		Assert.Equal("2", Text("LeftPatterns"));
		Assert.Equal("50", Text("CurrentScore"));

		string a = Row(1).Split(' ')[0], b = Row(5).Split(' ')[4];
		Do("click SwapSpecialButton", "tap 1 1", "tap 5 5", "wait 3");
		Assert.Equal(b, Row(1).Split(' ')[0]);
		Assert.Equal(a, Row(5).Split(' ')[4]);

		Do("click CandyCaneSpecialButton", "wait 1.1");
		string cone = Cells(s => s.IsCone).Single();
		string board = Rows();
		Do("tap " + cone.Replace(':', ' '), "wait 3");
		Assert.NotEqual(board, Rows());
		Assert.Contains("candycane", EngineHost.SoundsStarted);

		Do("click JokerSpecialButton", "wait 1.1", "click BombSpecialButton", "wait 1.1");
		Assert.Single(Cells(s => s.IsJoker));
		string bomb = Cells(s => s.IsBomb).Single();
		Do("tap " + bomb.Replace(':', ' '), "wait 4");
		Assert.Empty(Cells(s => s.IsBomb));
		Assert.Contains("bomb", EngineHost.SoundsStarted);
		Assert.False(Active("SpecialsPanel"));

		Upgrades.AddedBonusesFlags[6] = true;
		// Upgrade 0 is spent by now, so the moves special opens the buy dialog. The purchase
		// leaves 41 coins, the same as a continue does in the out-of-moves test.
		Do("key escape", "click Level3", "click PlayLevelButton", "wait 1", "click MovesSpecialButton");
		Assert.Equal("+5 Moves", Text("BuyTitle"));
		Do("click BuyButton");
		Assert.Equal(1, Upgrades[0].Amount);
		Assert.Equal(41, Data.PlayerData.Credits);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TooFewCoinsOpenTheCoinShopAndNothingIsTaken()
	{
		Start();
		// Five coins are too few for the moves special and, later, for a continue. Both open the
		// coin shop and leave coins, stock and moves unchanged.
		Data.PlayerData.Credits = 5;
		Upgrades.AddedBonusesFlags[6] = true;
		PlayLevel(2);
		Do("click MovesSpecialButton", "click BuyButton");
		Assert.True(Active("IAPDialog"));
		Assert.Equal(0, Upgrades[0].Amount);
		Assert.Equal(5, Data.PlayerData.Credits);

		Do("click IAPCloseButton", "click BuyCloseButton");
		Data.MaxMoves = 1;
		Do("drag 1 1 right", "wait 1", "click ContinueButton");
		Assert.True(Active("IAPDialog"));
		Assert.Equal("0", Text("MovesLeft"));
	}

	[Fact]
	public void IntroLevelsGiveTheirSpecialsOnceAndTheTutorialStepsOnOrSkipsOnATap()
	{
		Start();
		PlayLevel(8);
		// Level 8's intro gives one of upgrade 0; replaying the level does not give it again.
		Assert.Equal("Out of moves? Take five more", Text("IntroDesc"));
		Assert.Equal(1, Upgrades[0].Amount);
		Do("click IntroNextButton", "key escape");
		PlayLevel(8);
		Assert.Equal(1, Upgrades[0].Amount);

		Do("click IntroNextButton", "key escape");
		PlayLevel(11);
		Assert.True(Active("FrozenOverlay"));

		// Three specials in one dialog: Next steps through them and only the last Ok dismisses.
		Do("click IntroNextButton", "key escape");
		PlayLevel(15);
		// Two Next clicks reach the third of level 15's specials, whose button reads Ok. That
		// click closes the dialog, and one each of upgrades 3 to 5 has been given.
		Do("click IntroNextButton", "click IntroNextButton");
		Assert.Equal("Tap a bomb to blast the cells around it", Text("IntroDesc"));
		Assert.Equal("Ok", Text("IntroNextButtonText"));
		Do("click IntroNextButton");
		Assert.False(Active("IntroSpecialDialog"));
		Assert.Equal(new[] { 1, 1, 1 }, new[] { Upgrades[3].Amount, Upgrades[4].Amount, Upgrades[5].Amount });

		Do("key escape");
		PlayLevel(1);
		Assert.Contains("tutorial: Make the pattern shown here on the board", Show());
		// The tutorial steps on after four seconds. Eight taps step through or skip the rest,
		// after which a replay button shows and one drag leaves 18 moves.
		Do("wait 4");
		Assert.Contains("tutorial: Drag a row or a column: it wraps around the board", Show());
		for (int i = 0; i < 8; i++) Do("tap 1 1", "wait 0.2");
		Assert.DoesNotContain("tutorial", Show());
		Assert.True(Active("ReplayTutorialButton"));
		Do("drag 1 1 right");
		Assert.Equal("18", Text("MovesLeft"));
	}

	[Fact]
	public void OutOfMovesTheContinueDialogGivesFiveMoreOrGivesUp()
	{
		Start();
		PlayLevel(2);
		// With MaxMoves set to 1 after the level began, the next drag uses up the moves and opens
		// the continue dialog. Continuing gives five moves and leaves 41 coins.
		Data.MaxMoves = 1;
		Do("drag 1 1 right", "wait 1");
		Assert.True(Active("ContinueDialog"));
		Do("click ContinueButton");
		Assert.Equal("5", Text("MovesLeft"));
		Assert.Equal(41, Data.PlayerData.Credits);

		Data.MaxMoves = 1;
		Do("drag 1 1 right", "wait 1", "click GiveUpButton");
		Assert.True(Active("GameDialog"));
		Assert.False(Active("NextButton"));
		Assert.Equal(4, Upgrades[6].Amount);
	}

	[Fact]
	public void EscapeClosesTheTopDialogThenPausesAStartedLevelThenLeaves()
	{
		Start();
		PlayLevel(2);
		// The drag starts the level. Escape then takes one layer per press: first the settings
		// dialog, then the settings bar without pausing, and only then does it open and close the
		// pause dialog. From the game dialog, escape leaves for the map.
		Do("drag 1 1 right", "wait 1", "click SettingsButton", "click SettingsDialogButton", "key escape");
		Assert.False(Active("SettingsDialog"));
		Assert.True(Active("SettingsBar"));
		Do("key escape");
		Assert.False(Active("SettingsBar"));
		Assert.False(Active("PauseDialog"));
		Do("key escape");
		Assert.True(Active("PauseDialog"));
		Do("key escape");
		Assert.False(Active("PauseDialog"));

		Do("key escape", "click QuitLevelButton");
		Assert.True(Active("GameDialog"));
		Do("key escape");
		Assert.StartsWith("screen: map", Show());
	}
}
