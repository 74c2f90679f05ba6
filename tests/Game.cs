using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// A phone running the start program: the scenes built as the program builds them, commands as
/// the player types them.
/// </summary>
public class Game : Fresh
{
	public Session Session;

	/// <summary>
	/// The program starts, or starts again on the same data folder; social is the social data
	/// file to use.
	/// </summary>
	public void Start(int seed = 1, string social = null)
	{
		if (social != null) File.WriteAllText(Path.Combine(Folder, "social.json"), social);
		NewProcess(seed);
		Session = Session.Start(Folder, null, seed);
	}

	/// <summary>
	/// Runs the commands; returns the last output that was not empty.
	/// </summary>
	public string Do(params string[] commands)
	{
		string last = string.Empty;
		foreach (string command in commands)
		{
			string output = Session.Execute(command);
			if (output.Length > 0) last = output;
		}
		return last;
	}

	public string Show() { return Session.Execute("show"); }

	/// <summary>
	/// Back on the main menu, loaded as the game loads it.
	/// </summary>
	public void Menu()
	{
		Application.LoadLevelAsync(0);
		Do("wait 0.1");
	}

	/// <summary>
	/// From the main menu, opened as the game opens it, into a level: its dialog on the map, then
	/// Play.
	/// </summary>
	public string PlayLevel(int number)
	{
		Data.PlayerData.Episodes[0].Levels[number - 1].IsLocked = false;
		Menu();
		return Do("click PlayButton", "click Level" + number, "click PlayLevelButton", "wait 1");
	}

	public const string Social = "{\"player\": {\"id\": \"p1\", \"name\": \"Pat\"}, \"friends\": ["
		+ "{\"id\": \"f1\", \"name\": \"Anna\", \"level\": 3, \"score\": 120}, {\"id\": \"f2\", \"name\": \"Ben\", \"level\": 1, \"score\": 40}], \"requests\": ["
		+ "{\"id\": \"r1\", \"from\": \"f1\", \"to\": \"p1\", \"type\": \"Send\"}, {\"id\": \"r2\", \"from\": \"f2\", \"to\": \"p1\", \"type\": \"Send\"},"
		+ " {\"id\": \"r3\", \"from\": \"f2\", \"to\": \"p1\", \"type\": \"AskFor\"}]}";

	public static string Text(string name) { return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text; }

	public static int Now { get { return Data.GetCurrentTime(); } }

	public static bool Active(string name) { return GameObject.Find(name) != null; }

	/// <summary>
	/// The inner cells as the screen shows them, [row, col] from 1.
	/// </summary>
	public static SymbolController[,] Board()
	{
		SymbolController[,] board = new SymbolController[Data.NoRows + 1, Data.NoCols + 1];
		foreach (KeyValuePair<(int, int), SymbolController> cell in Session.Board()) board[cell.Key.Item1, cell.Key.Item2] = cell.Value;
		return board;
	}

	/// <summary>
	/// The shortest list of drags (at most three) that forms a target pattern, tried on a copy of the
	/// board with the game's own matcher; locked rows and columns are not dragged. Null if none.
	/// </summary>
	public static string[] FindMoves()
	{
		int rows = Data.NoRows, cols = Data.NoCols;
		SymbolController[,] board = Board();
		for (int r = 1; r <= rows; r++)
			for (int c = 1; c <= cols; c++)
				if (board[r, c] == null) return null;
		int[,] start = new int[rows + 1, cols + 1];
		bool[,] joker = new bool[rows + 1, cols + 1];
		for (int r = 1; r <= rows; r++)
			for (int c = 1; c <= cols; c++)
			{
				start[r, c] = board[r, c].SpriteIndex;
				joker[r, c] = board[r, c].IsJoker;
			}
		SymbolController[][] scratch = new SymbolController[rows + 2][];
		for (int r = 0; r < rows + 2; r++)
		{
			scratch[r] = new SymbolController[cols + 2];
			for (int c = 0; c < cols + 2; c++)
			{
				GameObject go = EngineHost.BuildAsset(() => new GameObject("scratch"));
				scratch[r][c] = go.AddComponent<SymbolController>();
			}
		}
		List<(string move, Func<int[,], int[,]> shift)> moves = new List<(string, Func<int[,], int[,]>)>();
		for (int r = 1; r <= rows; r++)
		{
			if (Enumerable.Range(1, cols).Any(c => board[r, c].IsLocked)) continue;
			for (int k = 1; k < cols; k++)
			{
				int row = r, by = k;
				moves.Add(("drag " + r + " 1 right " + k, b => Shift(b, rows, cols, row, 0, by)));
			}
		}
		for (int c = 1; c <= cols; c++)
		{
			if (Enumerable.Range(1, rows).Any(r => board[r, c].IsLocked)) continue;
			for (int k = 1; k < rows; k++)
			{
				int col = c, by = k;
				moves.Add(("drag 1 " + c + " up " + k, b => Shift(b, rows, cols, 0, col, by)));
			}
		}
		Func<int[,], bool> forms = b =>
		{
			for (int r = 1; r <= rows; r++)
				for (int c = 1; c <= cols; c++)
				{
					scratch[r][c].SpriteIndex = b[r, c];
					scratch[r][c].IsJoker = joker[r, c];
					scratch[r][c].Visited = false;
				}
			GameLogic.ResultItem found;
			HashSet<int> sets;
			return GameLogic.Instance.CheckForResult(scratch, out found, out sets);
		};
		// Breadth first: every board one drag further, up to three drags.
		List<(string[] path, int[,] board)> level = new List<(string[], int[,])> { (new string[0], start) };
		for (int depth = 1; depth <= 3; depth++)
		{
			List<(string[] path, int[,] board)> next = new List<(string[], int[,])>();
			foreach (var state in level)
				foreach (var move in moves)
				{
					int[,] shifted = move.shift(state.board);
					string[] path = state.path.Concat(new[] { move.move }).ToArray();
					if (forms(shifted)) return path;
					if (depth < 3) next.Add((path, shifted));
				}
			level = next;
		}
		return null;
	}

	/// <summary>
	/// A row shifted right, or a column shifted up, by the given cells; it wraps.
	/// </summary>
	private static int[,] Shift(int[,] b, int rows, int cols, int row, int col, int by)
	{
		int[,] s = (int[,])b.Clone();
		for (int i = 1; i <= (row > 0 ? cols : rows); i++)
		{
			if (row > 0) s[row, (i - 1 + by) % cols + 1] = b[row, i];
			else s[(i - 1 + by) % rows + 1, col] = b[i, col];
		}
		return s;
	}

	/// <summary>
	/// Forms patterns until the level ends or no three drags form one; returns the moves made.
	/// </summary>
	public int PlayPatterns(int patterns)
	{
		int made = 0;
		for (int i = 0; i < patterns; i++)
		{
			string[] found = FindMoves();
			if (found == null) break;
			Do(found);
			Do("wait 3");
			made += found.Length;
		}
		return made;
	}
}
