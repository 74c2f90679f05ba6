/*
 * Drives one game run from typed text commands. Start clears the host's static state, sets the
 * data folder, the platform and an optional seed, loads scene 0 and lets it settle. Execute splits
 * each line into words and hands them to helpers that find live objects by name or by board cell,
 * feed them clicks, text or made-up touches, and step frames. Board turns where symbols are drawn
 * into (row, column) cells, and Drag, Tap and ShowLevel all use it. Show writes the current screen
 * as text, and the seen counters keep each record from being printed twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of one run: starts the engine on scene 0, turns typed commands into input
/// and frames, and prints what the screen would show.
/// </summary>
public class Session
{
	/// <summary>
	/// Each step is one sixtieth of a second. The made-up touches report the same value as their
	/// deltaTime, and wait hands it to EngineHost.Run together with the seconds.
	/// </summary>
	public const float FrameTime = 1f / 60f;

	/// <summary>
	/// Execute returns this text for any unknown command, missing word or number it cannot parse.
	/// </summary>
	public const string Help = "commands: click NAME | type NAME TEXT | drag ROW COL left|right|up|down [CELLS] | tap ROW COL"
		+ " | key escape | pause on|off | focus on|off | wait SECONDS | show | quit";

	/// <summary>
	/// The quit command sets this flag. Finished also becomes true once the game itself asks the
	/// host to quit.
	/// </summary>
	private bool quit;
	/// <summary>
	/// These count how many entries of each record list, and how many ads, earlier Show calls have
	/// already printed. Show prints only what came after, then moves each count up.
	/// </summary>
	private int soundsSeen, urlsSeen, androidSeen, adsSeen, requestsSeen;

	public bool Finished { get { return quit || EngineHost.QuitRequested; } }

	/// <summary>
	/// A phone with this data folder; seed makes the game's random choices repeat.
	/// </summary>
	public static Session Start(string dataFolder, string resourcesFolder, int? seed)
	{
		// EngineHost, the interstitial ad and SPFacebook keep their records in static members, so
		// they are cleared here to keep one session's records out of the next.
		EngineHost.Reset();
		Ads.InterstitialAd.Reset();
		SPFacebook.SentRequests.Clear();
		// The folder is created before the host is pointed at it as the persistent data path.
		Directory.CreateDirectory(dataFolder);
		EngineHost.PersistentDataPath = dataFolder;
		if (resourcesFolder != null) EngineHost.ResourcesFolder = resourcesFolder;
		// The run reports itself as an Android device.
		EngineHost.Platform = RuntimePlatform.Android;
		// Without a seed, the random state is left as it is.
		if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
		Scenes.Register();
		// Settle then gives scene 0 two frames, so its objects have started before the first
		// command.
		EngineHost.LoadScene(0);
		Settle();
		return new Session();
	}

	public string Execute(string line)
	{
		// Runs of spaces are dropped, so "  click   Play " becomes ["click", "Play"]. A blank line
		// gives no words and returns an empty string.
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return string.Empty;
		try
		{
			switch (w[0])
			{
				case "click": return Click(w[1]);
				// The text is every word after the name, joined by single spaces, so repeated
				// spaces inside the typed text collapse to one.
				case "type": return Type(w[1], string.Join(" ", w.Skip(2)));
				// CELLS defaults to 1, so "drag 2 3 left" calls Drag(2, 3, "left", 1).
				case "drag": return Drag(int.Parse(w[1]), int.Parse(w[2]), w[3], w.Length > 4 ? int.Parse(w[4]) : 1);
				case "tap": return Tap(int.Parse(w[1]), int.Parse(w[2]));
				case "key":
					// Escape is the only key; any other key name returns Help.
					if (w[1] != "escape") return Help;
					EngineHost.PressKey(KeyCode.Escape);
					Settle();
					return string.Empty;
				case "pause":
					EngineHost.SendApplicationPause(OnOff(w[1]));
					EngineHost.Step(FrameTime);
					return string.Empty;
				case "focus":
					EngineHost.SendApplicationFocus(OnOff(w[1]));
					EngineHost.Step(FrameTime);
					return string.Empty;
				case "wait":
					// The invariant culture makes "0.5" parse the same whatever the machine's
					// locale.
					EngineHost.Run(float.Parse(w[1], CultureInfo.InvariantCulture), FrameTime);
					return string.Empty;
				case "show": return Show();
				case "quit":
					quit = true;
					return string.Empty;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
		}
		// This line is reached for an unknown command. It is also reached when a missing word, a
		// bad number or a word OnOff rejects throws one of the three exceptions the filter above
		// swallows.
		return Help;
	}

	/// <summary>
	/// Two frames: a scene loaded at the end of the first has started by the end of the second.
	/// </summary>
	private static void Settle()
	{
		EngineHost.Step(FrameTime);
		EngineHost.Step(FrameTime);
	}

	private static bool OnOff(string word)
	{
		// Anything other than exactly "on" or "off" throws, and Execute turns that into Help.
		if (word != "on" && word != "off") throw new ArgumentException(word);
		return word == "on";
	}

	private static string Click(string name)
	{
		// Takes the first active object with this name that has a Selectable. Inactive objects
		// with the same name are passed over.
		Selectable target = EngineHost.LiveObjects
			.Where(o => o.name == name && o.activeInHierarchy)
			.Select(o => o.GetComponent<Selectable>()).FirstOrDefault(s => s != null);
		if (target == null) return "no active button " + name;
		EngineHost.Click(target);
		// Settling after the click means a scene the click loads has already started before the
		// next command.
		Settle();
		return string.Empty;
	}

	private static string Type(string name, string text)
	{
		InputField field = EngineHost.LiveObjects
			.Where(o => o.name == name && o.activeInHierarchy)
			.Select(o => o.GetComponent<InputField>()).FirstOrDefault(f => f != null);
		if (field == null) return "no active text field " + name;
		// The field's text is set directly, and then one frame is run.
		field.text = text;
		EngineHost.Step(FrameTime);
		return string.Empty;
	}

	/// <summary>
	/// The symbols drawn on the inner cells, by row and column, found by where they are drawn:
	/// "BoardStart" marks cell (1,1).
	/// </summary>
	public static Dictionary<(int, int), SymbolController> Board()
	{
		Dictionary<(int, int), SymbolController> cells = new Dictionary<(int, int), SymbolController>();
		GameObject start = GameObject.Find("BoardStart");
		// Without BoardStart there is no board, so the map is empty and Drag and Tap answer "no
		// cell".
		if (start == null) return cells;
		int rows = DataManager.Instance.NoRows, cols = DataManager.Instance.NoCols;
		foreach (GameObject o in EngineHost.LiveObjects.Where(o => o.activeInHierarchy))
		{
			SymbolController s = o.GetComponent<SymbolController>();
			if (s == null || !s.Renderer.enabled) continue;
			// One cell's size is taken as the symbol's drawn width, and it is used for both the
			// row and the column spacing.
			float size = s.Renderer.bounds.size.x;
			// Rows grow as y grows, and rounding absorbs small offsets. With BoardStart at y 0, a
			// size of 0.5 and a symbol at y 1.02: 1.02 / 0.5 = 2.04, which rounds to 2, so the
			// symbol is in row 3.
			int row = 1 + (int)Math.Round((o.transform.position.y - start.transform.position.y) / size);
			int col = 1 + (int)Math.Round((o.transform.position.x - start.transform.position.x) / size);
			// Symbols outside rows 1 to NoRows or columns 1 to NoCols are left out. When two
			// symbols land on one cell, the later one in LiveObjects replaces the earlier.
			if (row >= 1 && row <= rows && col >= 1 && col <= cols) cells[(row, col)] = s;
		}
		return cells;
	}

	private static Touch Finger(Vector2 position, TouchPhase phase)
	{
		return new Touch { position = position, phase = phase, deltaTime = FrameTime };
	}

	/// <summary>
	/// A finger on the cell, moved a quarter cell a frame, then lifted.
	/// </summary>
	private static string Drag(int row, int col, string direction, int cells)
	{
		SymbolController symbol;
		// The cell is looked up on the board as it is drawn now, so a cell with no visible symbol
		// cannot be dragged.
		if (!Board().TryGetValue((row, col), out symbol)) return "no cell " + row + " " + col;
		Vector2 step;
		switch (direction)
		{
			case "left": step = new Vector2(-1, 0); break;
			case "right": step = new Vector2(1, 0); break;
			case "up": step = new Vector2(0, 1); break;
			case "down": step = new Vector2(0, -1); break;
			default: return Help;
		}
		// The finger moves a quarter cell each frame. With a width of 1 and cells set to 2, that
		// is 8 moves of 0.25, ending 2 units from the start.
		float size = symbol.Renderer.bounds.size.x / 4f;
		Vector2 start = symbol.transform.position;
		// The finger goes down one frame before it starts moving.
		EngineHost.SetTouches(Finger(start, TouchPhase.Began));
		EngineHost.Step(FrameTime);
		for (int i = 1; i <= cells * 4; i++)
		{
			EngineHost.SetTouches(Finger(start + step * (size * i), TouchPhase.Moved));
			EngineHost.Step(FrameTime);
		}
		// The finger lifts at the last moved position, so the Ended touch does not move it any
		// further.
		EngineHost.SetTouches(Finger(start + step * (size * cells * 4), TouchPhase.Ended));
		EngineHost.Step(FrameTime);
		// Setting an empty touch list for one more frame leaves no finger on the screen
		// afterwards.
		EngineHost.SetTouches();
		EngineHost.Step(FrameTime);
		return string.Empty;
	}

	private static string Tap(int row, int col)
	{
		SymbolController symbol;
		if (!Board().TryGetValue((row, col), out symbol)) return "no cell " + row + " " + col;
		Vector2 position = symbol.transform.position;
		// A tap is Began and Ended at the same point one frame apart, with no movement between.
		EngineHost.SetTouches(Finger(position, TouchPhase.Began));
		EngineHost.Step(FrameTime);
		EngineHost.SetTouches(Finger(position, TouchPhase.Ended));
		EngineHost.Step(FrameTime);
		EngineHost.SetTouches();
		EngineHost.Step(FrameTime);
		return string.Empty;
	}

	/// <summary>
	/// The first active object's component of that type.
	/// </summary>
	public static T Find<T>() where T : Component
	{
		// Search order follows LiveObjects, and objects whose hierarchy is inactive are skipped.
		return EngineHost.LiveObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	private static string TextOf(string name)
	{
		GameObject o = GameObject.Find(name);
		Text t = o == null ? null : o.GetComponent<Text>();
		// A missing object or Text gives an empty string, so Show prints a blank instead of
		// failing.
		return t == null ? "" : t.text;
	}

	public string Show()
	{
		StringBuilder sb = new StringBuilder();
		// The screen is judged by which controller is active: GameController means a level,
		// MapFacebook means the map, and anything else counts as the main menu.
		if (Find<GameController>() != null) ShowLevel(sb);
		else if (Find<MapFacebook>() != null) ShowMap(sb);
		else sb.AppendLine("screen: main menu");

		// Dialogs are recognised only by name: ending in "Dialog" or "Message", or named exactly
		// "BonusWheel".
		foreach (GameObject o in EngineHost.LiveObjects.Where(o => o.activeInHierarchy && (o.name.EndsWith("Dialog") || o.name.EndsWith("Message") || o.name == "BonusWheel")))
		{
			// Empty texts are skipped, and so are texts that only repeat their parent's name.
			IEnumerable<string> texts = o.GetComponentsInChildrenActive<Text>().Where(t => t.text.Length > 0 && t.text != t.transform.parent.name).Select(t => t.text);
			sb.AppendLine("dialog " + o.name + ": " + string.Join(" | ", texts));
		}
		foreach (PlayTutorial tutorial in EngineHost.LiveObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<PlayTutorial>()).Where(t => t != null))
			sb.AppendLine("tutorial: " + string.Join(" | ", tutorial.gameObject.GetComponentsInChildrenActive<Text>().Select(t => t.text)));
		// Level buttons are left out here because ShowMap lists them. A toggle gets [x] when on
		// and [ ] when off.
		IEnumerable<string> buttons = EngineHost.LiveObjects
			.Where(o => o.activeInHierarchy && o.GetComponent<Selectable>() != null && o.GetComponent<Selectable>().interactable && !o.name.StartsWith("Level"))
			.Select(o => o.GetComponent<Toggle>() != null ? o.name + (o.GetComponent<Toggle>().isOn ? "[x]" : "[ ]") : o.name);
		sb.AppendLine("buttons: " + string.Join(", ", buttons));
		// Player data is read only once DataManager is initialized.
		if (DataManager.Instance.Initialized)
		{
			UpgradesData upgrades = DataManager.Instance.PlayerData.UpgradesData;
			// Upgrade slot 6 is printed as lives, slot 7 as spins, and slots 0 to 5 in order as
			// the specials.
			sb.AppendLine("lives " + upgrades[6].Amount + "   coins " + DataManager.Instance.PlayerData.Credits + "   spins " + upgrades[7].Amount
				+ "   specials " + string.Join(" ", Enumerable.Range(0, 6).Select(i => upgrades[i].Amount)) + (DataManager.Instance.HasPro() ? "   pro" : ""));
		}
		Recorded(sb, "sounds", EngineHost.SoundsStarted, ref soundsSeen);
		Recorded(sb, "urls opened", EngineHost.OpenedUrls, ref urlsSeen);
		Recorded(sb, "android calls", EngineHost.AndroidCalls, ref androidSeen);
		Recorded(sb, "requests sent", SPFacebook.SentRequests, ref requestsSeen);
		// Ads are counted by difference: the shown count minus the count at the last Show.
		if (Ads.InterstitialAd.ShownCount > adsSeen) sb.AppendLine("ads shown: " + (Ads.InterstitialAd.ShownCount - adsSeen));
		adsSeen = Ads.InterstitialAd.ShownCount;
		if (EngineHost.QuitRequested) sb.AppendLine("the app quit");
		return sb.ToString().TrimEnd();
	}

	private static void Recorded(StringBuilder sb, string title, List<string> records, ref int seen)
	{
		// With seen at 3 and 5 records, only records 3 and 4 are printed and seen becomes 5. If
		// the list has shrunk, nothing is printed and seen drops to the new count.
		if (records.Count > seen) sb.AppendLine(title + ": " + string.Join(", ", records.Skip(seen)));
		seen = records.Count;
	}

	private static void ShowLevel(StringBuilder sb)
	{
		LevelData level = DataManager.Instance.CurrentLevel;
		// GameObject.Find returns only active objects, so this counts the stars that are on
		// screen.
		int stars = Enumerable.Range(1, 3).Count(i => GameObject.Find("Star" + i) != null);
		// Level ids are zero-based, so 1 is added for display.
		sb.AppendLine("screen: level " + (level.Id + 1) + (level.IsSpecialBonus ? " (bonus)" : "") + "   score " + TextOf("CurrentScore")
			+ "   moves " + TextOf("MovesLeft") + "   patterns left " + TextOf("LeftPatterns") + "   stars " + stars);
		Dictionary<(int, int), SymbolController> board = Board();
		sb.AppendLine("board (row " + level.NoRows + " at the top; L locked, X crusher, J joker, B bomb, C candy cane):");
		// Rows are printed from the top down, to match the screen, so row 1 comes last.
		for (int r = level.NoRows; r >= 1; r--)
		{
			sb.Append(r.ToString().PadLeft(3) + " |");
			for (int c = 1; c <= level.NoCols; c++)
			{
				SymbolController s;
				// A cell with no visible symbol is printed as ".".
				string cell = board.TryGetValue((r, c), out s) ? Cell(s) : ".";
				sb.Append(cell.PadLeft(4));
			}
			sb.AppendLine();
		}
		// The 5 leading spaces match the row label ("%3d |"), and each column number is padded to
		// 4, like the cells.
		sb.AppendLine("     " + string.Concat(Enumerable.Range(1, level.NoCols).Select(c => c.ToString().PadLeft(4))));
		for (int p = 1; p <= 3; p++)
		{
			// Only the target panels that are active are printed.
			GameObject center = GameObject.Find("ResultCenter" + p);
			if (center == null) continue;
			// Each target symbol is named "row:col" by its offset in the 3x3 shape; column 0 is
			// drawn on the right and row 0 at the top, as on the board.
			Dictionary<string, string> cells = new Dictionary<string, string>();
			foreach (Transform child in center.transform)
				if (child.gameObject.activeSelf)
				{
					string sprite = child.GetComponent<Image>().sprite.name;
					// "result_same" is printed as "?". Any other sprite name loses its "result"
					// prefix, so "result3" prints as "3".
					cells[child.name] = sprite == "result_same" ? "?" : sprite.Substring("result".Length);
				}
			sb.AppendLine("pattern " + p + " (? any one symbol):");
			for (int y = 0; y < 3; y++)
			{
				sb.Append("    ");
				// Columns run from 2 down to 0, so column 0 prints on the right.
				for (int x = 2; x >= 0; x--)
				{
					string v;
					sb.Append((cells.TryGetValue(y + ":" + x, out v) ? v : ".").PadLeft(3));
				}
				sb.AppendLine();
			}
		}
		GameObject bonus = GameObject.Find("BonusResults");
		if (bonus != null)
		{
			sb.AppendLine("end layout (row " + level.NoRows + " at the top):");
			// Index r of SpecialLevelEnd is board row r + 1, so counting down from NoRows - 1
			// prints the top row first.
			for (int r = level.NoRows - 1; r >= 0; r--)
				sb.AppendLine("    " + string.Concat(level.SpecialLevelEnd[r].vector.Select(v => v.ToString().PadLeft(4))));
		}
	}

	private static string Cell(SymbolController s)
	{
		// Joker is checked before bomb, and bomb before candy cane; otherwise the sprite index is
		// printed. A locked crusher on sprite 2 prints "2LX". A bomb never gets the X.
		string cell = s.IsJoker ? "J" : s.IsBomb ? "B" : s.IsCone ? "C" : s.SpriteIndex.ToString();
		if (s.IsLocked) cell += "L";
		if (s.HasCrusherExtras() && !s.IsBomb) cell += "X";
		return cell;
	}

	private static void ShowMap(StringBuilder sb)
	{
		sb.AppendLine("screen: map");
		List<string> open = new List<string>();
		int locked = 0;
		for (int i = 1; i <= Scenes.LevelCount; i++)
		{
			// Levels are looked up by the names Level1 to LevelCount. GameObject.Find sees only
			// active objects.
			Button level = GameObject.Find("Level" + i).GetComponent<Button>();
			// An open level is listed by its button label, which LevelsMenu writes as the number
			// followed by stars.
			if (level.interactable) open.Add(level.GetComponentInChildren<Text>().text);
			else locked++;
		}
		sb.AppendLine("open levels: " + string.Join(", ", open) + "   locked: " + locked);
		Transform marker = GameObject.Find("PlayerMarker").transform;
		// The marker is placed at the first Level object with a Button that lies within 1 unit of
		// it; if none does, "-" is printed.
		GameObject at = EngineHost.LiveObjects.FirstOrDefault(o => o.name.StartsWith("Level") && o.GetComponent<Button>() != null && Vector3.Distance(o.transform.position, marker.position) < 1f);
		sb.AppendLine("player marker at " + (at == null ? "-" : at.name));
		// Every active profile picture except the player's own is listed under the object it is
		// parented to.
		foreach (GameObject o in EngineHost.LiveObjects.Where(o => o.activeInHierarchy && o.GetComponent<ProfilePicContainer>() != null && o.name != "PlayerMarker"))
			sb.AppendLine("friend picture " + o.name + " at " + o.transform.parent.name);
		foreach (GameObject o in EngineHost.LiveObjects.Where(o => o.activeInHierarchy && (o.GetComponent<InviteFriendEntry>() != null || o.GetComponent<InviteFriendAcceptEntry>() != null || o.GetComponent<LeaderBoardEntry>() != null)))
			sb.AppendLine("  entry: " + string.Join(" ", o.GetComponentsInChildrenActive<Text>().Select(t => t.text)) + (o.GetComponentInChildren<Toggle>() != null && o.GetComponentInChildren<Toggle>().isOn ? " [x]" : ""));
	}
}

/// <summary>
/// The walk is recursive and depth first: the root's own component comes first, then each child
/// whose activeSelf is true. An inactive child hides its whole subtree, while the root itself is
/// never checked for being active.
/// </summary>
internal static class TextExtensions
{
	/// <summary>
	/// The components on this object and its active descendants.
	/// </summary>
	public static IEnumerable<T> GetComponentsInChildrenActive<T>(this GameObject root) where T : Component
	{
		T own = root.GetComponent<T>();
		if (own != null) yield return own;
		foreach (Transform child in root.transform)
			if (child.gameObject.activeSelf)
				foreach (T c in child.gameObject.GetComponentsInChildrenActive<T>())
					yield return c;
	}
}
