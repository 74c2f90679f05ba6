/*
 * Checks GameLogic's board rules on hand-built boards with no scene loaded. Each test gets Fresh's
 * new singletons. Target points Data.CurrentLevel at a one-shape level and has GameLogic rebuild
 * target set 0. Board then builds the cells and resizes GameLogic to them, and Matches or
 * CreateResult runs the matcher against that target. Claimed flattens the returned ResultItem tree
 * into the cells it took.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The board rules: pattern matching, crusher chains and the targets made for a board.
/// </summary>
public class GameLogicTests : Fresh
{
	/// <summary>
	/// The 5 by 5 size is what Target and FindResult see when they run before any Board call has
	/// resized the grid.
	/// </summary>
	public GameLogicTests()
	{
		Data.Initialize();
		GameLogic.Instance.noRows = 5;
		GameLogic.Instance.noCols = 5;
	}

	/// <summary>
	/// A board from its rows, top row first: a digit is a symbol, J a joker, . an empty cell.
	/// </summary>
	private static SymbolController[][] Board(params string[] top)
	{
		// Builds a one-cell frame around the rows: indexes 0 and rows + 1 are border cells with
		// symbol 9, which no test row uses. Row indexes count upward, so with five strings r = 5
		// reads top[0] and r = 1 reads the last string. A joker keeps the default SpriteIndex, and
		// an empty cell is deactivated but stays in the array.
		int rows = top.Length, cols = top[0].Length;
		GameLogic.Instance.noRows = (short)rows;
		GameLogic.Instance.noCols = (short)cols;
		SymbolController[][] board = new SymbolController[rows + 2][];
		for (int r = 0; r < rows + 2; r++)
		{
			board[r] = new SymbolController[cols + 2];
			for (int c = 0; c < cols + 2; c++)
			{
				GameObject go = new GameObject("cell");
				go.transform.position = new Vector3(c, r, 0);
				SymbolController s = go.AddComponent<SymbolController>();
				s.Row = r;
				s.Col = c;
				char ch = r >= 1 && r <= rows && c >= 1 && c <= cols ? top[rows - r][c - 1] : '9';
				if (ch == 'J') s.IsJoker = true;
				else if (ch == '.') go.SetActive(false);
				else s.SpriteIndex = ch - '0';
				board[r][c] = s;
			}
		}
		return board;
	}

	/// <summary>
	/// One target, set 0, of the given shape; fixed puts symbol 3 in the shape's centre.
	/// </summary>
	private static ArrayList Target(GameLogic.ResultType shape, bool fixedCentre = false)
	{
		// A specific-item chance of 1 with one item forces symbol 3 at shape row 1, col 1. A
		// chance of 0 with no items leaves every cell free. The returned list holds Vector3
		// entries, with the fixed cell as (1, 1, 3).
		Data.CurrentLevel = Level(("resultsArray", new[] { shape }), ("useSymbolSpriteChance", fixedCentre ? 1f : 0f), ("maxUseSymbolSprites", 1),
			("specificItems", fixedCentre ? new[] { new LvlSpecificItem { symbolIndex = 3, symbolRow = 1, symbolCol = 1 } } : new LvlSpecificItem[0]));
		GameLogic.Instance.UpdateResultsArray();
		GameLogic.Instance.SetResultIndexes(null, 4);
		ArrayList target;
		GameLogic.Instance.FindResultType(out target, 0);
		return target;
	}

	/// <summary>
	/// Walks depth first, taking each node's own cell before its children's cells. Duplicates are
	/// kept, which is why the chain test counts Distinct.
	/// </summary>
	private static List<SymbolController> Claimed(GameLogic.ResultItem root)
	{
		List<SymbolController> cells = new List<SymbolController>();
		if (root.currentItem != null) cells.Add(root.currentItem);
		if (root.relatedItems != null)
			foreach (GameLogic.ResultItem child in root.relatedItems) cells.AddRange(Claimed(child));
		return cells;
	}

	private static bool Matches(SymbolController[][] board, out GameLogic.ResultItem found)
	{
		HashSet<int> sets;
		return GameLogic.Instance.CheckForResult(board, out found, out sets);
	}

	/// <summary>
	/// A plus of symbol 2 centred on row 3, col 3. Every other inner cell touches a 2, so the board
	/// holds no second plus of a single symbol.
	/// </summary>
	private static readonly string[] Plus = { "34343", "43234", "32223", "43234", "34343" };

	[Fact]
	public void SameCellsShareOneSymbolJokersFitAnyAndShapesStayOnTheBoard()
	{
		Target(GameLogic.ResultType.PLUS5);
		GameLogic.ResultItem found;

		Assert.True(Matches(Board(Plus), out found));
		Assert.Equal(5, Claimed(found).Count);
		// CheckForResult leaves each claimed cell Visited, the same flag
		// AVisitedCellIsNotClaimedAgain sets by hand.
		Assert.All(Claimed(found), s => Assert.True(s.Visited && s.SpriteIndex == 2));

		// Only row 4, col 3 changes, from 2 to 4, which breaks the plus; a joker in that cell
		// mends it.
		Assert.False(Matches(Board("34343", "43434", "32223", "43234", "34343"), out found));
		Assert.True(Matches(Board("34343", "43J34", "32223", "43234", "34343"), out found));
		// The plus around row 1 would need row 0; the board's wrap does not count.
		Assert.False(Matches(Board("34243", "43434", "34343", "43234", "32223"), out found));
	}

	[Fact]
	public void AFixedCellWantsItsOwnSymbol()
	{
		ArrayList target = Target(GameLogic.ResultType.PLUS5, true);
		Assert.Contains(new Vector3(1, 1, 3), target.Cast<Vector3>());
		GameLogic.ResultItem found;

		// Plus has a 2 in the centre, so the fixed 3 rejects it. The second board has a 3 there
		// and 2 on all four arms.
		Assert.False(Matches(Board(Plus), out found));
		Assert.True(Matches(Board("34343", "43234", "32323", "43234", "34343"), out found));
	}

	[Fact]
	public void AVisitedCellIsNotClaimedAgain()
	{
		Target(GameLogic.ResultType.PLUS5);
		SymbolController[][] board = Board(Plus);
		// Row 3, col 2 is the plus's left arm. The match still succeeds, using only the other four
		// cells.
		board[3][2].Visited = true;
		GameLogic.ResultItem found;

		Assert.True(Matches(board, out found));
		Assert.Equal(4, Claimed(found).Count);
		Assert.DoesNotContain(board[3][2], Claimed(found));
	}

	[Theory]
	[InlineData(SymbolController.ROW_CRUSHER_INDEX, "3:1 3:2 3:4 3:5")]
	[InlineData(SymbolController.COL_CRUSHER_INDEX, "1:3 2:3 4:3 5:3")]
	[InlineData(SymbolController.FIRST_DIAG_CRUSHER_INDEX, "1:1 2:2 4:4 5:5")]
	[InlineData(SymbolController.SECOND_DIAG_CRUSHER_INDEX, "1:5 2:4 4:2 5:1")]
	[InlineData(SymbolController.RANGE_CRUSHER_INDEX, "2:2 2:3 2:4 3:2 3:4 4:2 4:3 4:4")]
	[InlineData(SymbolController.BOMB_CRUSHER_INDEX, "2:2 2:3 2:4 3:2 3:4 4:2 4:3 4:4")]
	[InlineData(SymbolController.SAME_CRUSHER_INDEX, "1:1 5:5")]
	public void ACrusherClaimsItsCells(int bit, string cells)
	{
		// Symbol 0 sits only at 1:1, 3:3 and 5:5, so the same-symbol crusher at 3:3 claims the two
		// corners. Skip(1) drops the result's own cell, and the cells are sorted as text.
		SymbolController[][] board = Board("34340", "43434", "34043", "43434", "04343");
		board[3][3].SetBit(bit);
		GameLogic.ResultItem found;

		GameLogic.Instance.CreateResult(new[] { board[3][3] }, board, out found);

		Assert.Equal(cells, string.Join(" ", Claimed(found).Skip(1).Select(s => s.Row + ":" + s.Col).OrderBy(s => s)));
	}

	[Fact]
	public void CrushersChainAndARandomOneHitsAtMostItsDraws()
	{
		SymbolController[][] board = Board("34343", "43434", "34343", "43434", "34343");
		board[3][3].SetBit(SymbolController.ROW_CRUSHER_INDEX);
		board[3][5].SetBit(SymbolController.COL_CRUSHER_INDEX);
		GameLogic.ResultItem found;

		// The row crusher claims all of row 3, including 3:5, whose column crusher then adds
		// column 5. Five row cells plus four more column cells gives 9 distinct cells.
		GameLogic.Instance.CreateResult(new[] { board[3][3] }, board, out found);
		Assert.Equal(9, Claimed(found).Distinct().Count());

		board = Board("34343", "43434", "34343", "43434", "34343");
		board[3][3].SetBit(SymbolController.RANDOMPOS_CRUSHER_INDEX);
		board[3][3].CrushRange = 2;
		GameLogic.Instance.CreateResult(new[] { board[3][3] }, board, out found);
		Assert.InRange(Claimed(found).Count - 1, 0, 3);
	}

	[Fact]
	public void TargetsAreSpreadOnAnEmptyBoardAndOnlyTheMissingSymbolsAreAdded()
	{
		Target(GameLogic.ResultType.PLUS5);
		ArrayList target;
		Dictionary<string, int> items = new Dictionary<string, int>();
		GameLogic.Instance.FindResult(null, out target, items, new ArrayList(), 0, false);
		Assert.Equal(5, items.Count);
		Assert.Single(items.Values.Distinct());

		ArrayList toAdd = new ArrayList();
		// A vertical run of three 2s already fills part of the plus, so exactly two 2s are asked
		// for. An all-empty board needs all five cells, again with one symbol.
		GameLogic.Instance.FindResult(Board(".....", "..2..", "..2..", "..2..", "....."), out target, new Dictionary<string, int>(), toAdd, 0, false);
		Assert.Equal(new object[] { 2, 2 }, toAdd.Cast<object>());

		toAdd = new ArrayList();
		GameLogic.Instance.FindResult(Board(".....", ".....", ".....", ".....", "....."), out target, new Dictionary<string, int>(), toAdd, 0, false);
		Assert.Equal(5, toAdd.Count);
		Assert.Single(toAdd.Cast<int>().Distinct());
	}
}
