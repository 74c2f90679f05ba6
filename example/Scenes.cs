using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// Scenes 0 (main menu), 1 (map) and 2 (level) and the prefabs, built as the engine would load
/// them. Dialogs and objects that appear later start inactive.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Map builds exactly this many buttons, named Level1 to Level73. ShowMap in Session finds each
	/// of them by that name, so the two must agree.
	/// </summary>
	public const int LevelCount = 73;

	/// <summary>
	/// Scene numbers 0, 1 and 2 are the numbers passed to EngineHost.LoadScene, and Session.Start
	/// loads scene 0. The two prefabs are registered under resource paths rather than placed in a
	/// scene.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene(0, MainMenu);
		EngineHost.RegisterScene(1, Map);
		EngineHost.RegisterScene(2, Level);
		EngineHost.RegisterResource("Prefabs/Tutorial", EngineHost.BuildAsset(Tutorial));
		EngineHost.RegisterResource("Prefabs/ResultsSpecial", EngineHost.BuildAsset(() => Image("ResultsSpecial", null).gameObject));
	}

	static void MainMenu()
	{
		// The object kept across scenes comes first, so its Awake loads the save data before any
		// other script reads it.
		GameObject manager = Obj("GameManager");
		IABHandler iab = Add<IABHandler>(manager);
		Set(iab, "saveManager", Add<SaveManager>(manager));
		Set(iab, "adScript", Add<AdScript>(manager));
		Add<KeepAliveScript>(manager);

		GameObject audio = Obj("AudioManager");
		// Twenty sources, of which only indexes 0 and 1 loop. All of them exist before
		// AudioManager is added to the same object.
		for (int i = 0; i < 20; i++) Add<AudioSource>(audio).loop = i < 2;
		Add<AudioManager>(audio);
		Add<NotificationsHandler>(Obj("NotificationsHandler"));

		GameObject canvas = Obj("MenuCanvas", null, true, true);
		// One background per scene. Every dialog built below in this scene is handed this same
		// object.
		GameObject bg = Obj("DialogBg", canvas, false, true);
		// On the main menu the bar starts active and gets no settings dialog, so it has no
		// SettingsDialogButton.
		SettingsBar bar = SettingsBarObject(canvas, true, "SetMusic", null);
		Button("PlayButton", canvas, bar, "LoadStage", 1);

		MainMenuFacebook fb = Add<MainMenuFacebook>(Obj("MainMenuFacebook", canvas));
		GameObject connect = Obj("ConnectButtonContainer", canvas, true, true);
		// No target or method is given for this button here. MainMenuFacebook receives it through
		// its connectButton field.
		Set(fb, "connectButton", Button("ConnectButton", connect, null, null));
		Set(fb, "connectButtonContainer", connect);
		GameObject popUp = Obj("ConnectPopUpButtonContainer", canvas, true, true);
		Button popUpButton = Button("ConnectPopUpButton", popUp, null, null);
		Set(fb, "connectPopUpButton", popUpButton);
		Set(fb, "connectPopUpButtonText", Label(popUpButton, "Connect"));
		Set(fb, "connectPopUpButtonContainer", popUp);

		IAPDialog iap = IapDialog(canvas, bg);
		RemoveAdsHintDialog removeAds = Dialog<RemoveAdsHintDialog>("RemoveAdsHintDialog", canvas, bg);
		Set(removeAds, "iapDialog", iap);
		Text("RemoveAdsText", removeAds.gameObject, "Remove the ads with the pro package");
		Button("RemoveAdsButton", removeAds.gameObject, removeAds, "ShowIapDialog");
		Button("RemoveAdsCloseButton", removeAds.gameObject, removeAds, "DismissDialog");
		// This button sits on the canvas, outside the dialog, so it stays reachable while the
		// dialog is inactive.
		Button("NoAdsButton", canvas, removeAds, "ShowDialog");

		RateDialog rate = Dialog<RateDialog>("RateDialog", canvas, bg);
		Text("RateText", rate.gameObject, "Do you like the game? Rate it!");
		// One center per star, in star order. The third argument false makes each center start
		// inactive.
		GameObject[] centers = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject star = Obj("RateStar" + (i + 1), rate.gameObject, true, true);
			Add<Image>(star);
			Add<Button>(star);
			RateDialogStar rateStar = Add<RateDialogStar>(star);
			Set(rateStar, "rateDialog", rate);
			// The index is zero-based while the name is one-based: RateStar1 gets index 0.
			Set(rateStar, "index", i);
			centers[i] = Image("StarCenter" + (i + 1), star, false).gameObject;
		}
		Set(rate, "starsCenterObjects", centers);
		Button("RateMarketButton", rate.gameObject, rate, "ShowMarket");
		Button("RateLaterButton", rate.gameObject, rate, "DismissDialog");
		Button("RateQuitButton", rate.gameObject, rate, "CloseApp");
		Button("RateButton", canvas, rate, "ShowDialog");
	}

	static void Map()
	{
		GameObject canvas = Obj("MapCanvas", null, true, true);
		GameObject levelsRoot = Obj("Levels", canvas, true, true);
		Text livesText = Text("LivesText", canvas);
		Text coinsText = Text("CoinsText", canvas);
		MapFacebook map = Add<MapFacebook>(Obj("MapFacebook", canvas));
		LevelsMenu menu = Add<LevelsMenu>(Obj("LevelsMenu", canvas, true, true));
		GameObject bg = Obj("DialogBg", canvas, false, true);

		Button[] levels = new Button[LevelCount];
		for (int i = 0; i < LevelCount; i++)
		{
			// The button is named one-based but passes the zero-based index, so Level1 calls
			// ShowLevelDialog with 0.
			levels[i] = Button("Level" + (i + 1), levelsRoot, menu, "ShowLevelDialog", i);
			// The buttons alternate between two columns and climb 150 units per level. For
			// example, i = 0 is at (0, 0), i = 1 at (200, 150) and i = 2 at (0, 300).
			levels[i].transform.localPosition = new Vector3((i % 2) * 200, i * 150, 0);
		}
		Set(menu, "levelButtons", levels);
		// The marker shares the Levels parent with the buttons. ShowMap treats it as on a level
		// when it lies within 1 unit of that button.
		GameObject marker = Obj("PlayerMarker", levelsRoot, true, true);
		Add<ProfilePicContainer>(marker).picImage = Image("PlayerPic", marker);
		// This is the same ProfilePicContainer that was added to the marker above.
		Set(menu, "playerMarker", marker.GetComponent<ProfilePicContainer>());
		Set(menu, "friendPicPrefab", EngineHost.BuildAsset(() =>
		{
			GameObject pic = Obj("FriendPic", null, true, true);
			Add<ProfilePicContainer>(pic).picImage = Image("FriendPicImage", pic);
			return pic;
		}));

		LevelSelectDialog levelDialog = Dialog<LevelSelectDialog>("LevelSelectDialog", canvas, bg);
		Set(levelDialog, "titleText", Text("LevelTitle", levelDialog.gameObject));
		Set(levelDialog, "stars", new[] { Image("LevelStar1", levelDialog.gameObject).gameObject, Image("LevelStar2", levelDialog.gameObject).gameObject, Image("LevelStar3", levelDialog.gameObject).gameObject });
		Button("PlayLevelButton", levelDialog.gameObject, menu, "PlaySelectedLevel");
		Button("LevelCloseButton", levelDialog.gameObject, menu, "DismissGameDialog");
		Set(menu, "levelSelectDialog", levelDialog);

		IAPDialog iap = IapDialog(canvas, bg);
		// On the map the lives dialog is closed through MapFacebook.DismissLivesDialog. In a level
		// it is closed by its own DismissDialog instead.
		LivesDialog lives = LivesDialogObject(canvas, bg, iap, map, "DismissLivesDialog");
		Set(menu, "livesDialog", lives);
		Button("LivesButton", canvas, map, "ShowLivesDiloag");

		// The wheel is given no background through Dialog. Its DialogBg field is set to the shared
		// one on the next line.
		BonusWheel wheel = Dialog<BonusWheel>("BonusWheel", canvas, null);
		Set(wheel, "DialogBg", bg);
		// The jackpot text starts inactive.
		Set(wheel, "jackPotText", Text("JackpotText", wheel.gameObject, "Jackpot!", false).gameObject);
		Button spin = Button("SpinButton", wheel.gameObject, wheel, "SpinToggle");
		Set(wheel, "toggleSpinButton", spin);
		Set(wheel, "buttonText", Label(spin, "Stop"));
		Set(wheel, "livesText", livesText);
		Set(wheel, "coinsText", coinsText);
		Set(wheel, "wheelObject", Obj("Wheel", wheel.gameObject, true, true));
		Set(wheel, "winSprites", new[] { Sprite("prize_pie"), Sprite("prize_joker"), Sprite("prize_life"), Sprite("prize_jackpot"), Sprite("prize_swap"), Sprite("prize_bomb"), Sprite("prize_moves"), Sprite("prize_candycane") });
		GameObject win = Obj("WinContainer", wheel.gameObject, false, true);
		Set(wheel, "imageConatainer", win);
		Set(wheel, "winImage", Image("WinImage", win));
		Set(menu, "bonusWheel", wheel);
		// The wheel button starts inactive.
		Set(menu, "wheelButton", Button("WheelButton", canvas, wheel, "ShowDialog", null, false).gameObject);

		SettingsDialog settings = SettingsDialogObject(canvas, bg);
		IntroDialog intro = IntroDialogObject(canvas, bg);
		// The map bar starts inactive and includes a SettingsDialogButton, because a settings
		// dialog is passed.
		SettingsBar bar = SettingsBarObject(canvas, false, "SetMusic", settings);
		Button("HelpButton", bar.gameObject, intro, "ShowDialog");
		Button("SettingsButton", canvas, bar, "ShowBarMap");
		BuyItemDialog buy = BuyDialog(canvas, bg, iap);

		InviteFriendDialog invite = Dialog<InviteFriendDialog>("InviteFriendDialog", canvas, bg);
		Set(invite, "mapFacebook", map);
		Set(invite, "noFacebookView", Text("NoFacebookView", invite.gameObject, "Connect on the main menu to ask your friends").gameObject);
		GameObject friendsView = Obj("FacebookView", invite.gameObject, true, true);
		Set(invite, "facebookView", friendsView);
		InputField search = Add<InputField>(Obj("SearchField", friendsView, true, true));
		EngineHost.AddPersistentListener(search.onValueChanged, invite, "OnEditTextChanged");
		Set(invite, "searchInputField", search);
		Set(invite, "checkAllToggle", Toggle("CheckAllToggle", friendsView, invite, "OnCheckAllToggle"));
		Set(invite, "friendsContainer", Obj("FriendsContainer", friendsView, true, true));
		Set(invite, "friendPrefab", EngineHost.BuildAsset(() =>
		{
			GameObject entry = Obj("FriendEntry", null, true, true);
			InviteFriendEntry script = Add<InviteFriendEntry>(entry);
			Set(script, "usernameText", Text("FriendName", entry));
			Set(script, "userpicImage", Image("FriendPicture", entry));
			Set(script, "toggleButton", Toggle("FriendToggle", entry));
			return entry;
		}));
		Button("SendAskButton", friendsView, invite, "OnSubmitClicked");
		Button("FriendsCloseButton", invite.gameObject, invite, "DismissDialog");
		Button("FriendsButton", canvas, map, "ShowFriendsDialog");

		InviteFriendAcceptMessage message = Dialog<InviteFriendAcceptMessage>("InviteFriendAcceptMessage", canvas, bg);
		Text("LivesFullText", message.gameObject, "You already have all your lives");
		Button("MessageOkButton", message.gameObject, message, "DismissDialog");
		InviteFriendAcceptDialog accept = Dialog<InviteFriendAcceptDialog>("InviteFriendAcceptDialog", canvas, bg);
		Set(accept, "inviteFriendMessageDialog", message);
		Set(accept, "heartsText", Text("HeartsText", accept.gameObject));
		Button messages = Button("MessagesButton", canvas, map, "ShowAcceptRequestsDialog", null, false);
		// One label serves both as the accept dialog's messagesText and as MapFacebook's
		// noRequestsText.
		Text messagesCount = Label(messages, "");
		Set(accept, "messagesText", messagesCount);
		Set(accept, "messagesContainer", messages.gameObject);
		Set(map, "noRequestsText", messagesCount);
		Set(map, "messagesObject", messages.gameObject);
		Set(accept, "checkAllToggle", Toggle("RequestsCheckAllToggle", accept.gameObject, accept, "OnCheckAllToggle"));
		Set(accept, "requestsContainer", Obj("RequestsContainer", accept.gameObject, true, true));
		Set(accept, "requestPrefab", EngineHost.BuildAsset(() =>
		{
			GameObject entry = Obj("RequestEntry", null, true, true);
			InviteFriendAcceptEntry script = Add<InviteFriendAcceptEntry>(entry);
			Set(script, "positionText", Text("RequestPosition", entry));
			Set(script, "usernameText", Text("RequestName", entry));
			Set(script, "labelText", Text("RequestLabel", entry));
			Set(script, "userpicImage", Image("RequestPicture", entry));
			Set(script, "toggleButton", Toggle("RequestToggle", entry));
			return entry;
		}));
		Button("AcceptButton", accept.gameObject, accept, "OnSubmitClicked");
		Button("RequestsCloseButton", accept.gameObject, accept, "DismissDialog");

		// Inactive until the friends are loaded: its Awake reads them.
		LeaderBoardDialog board = Dialog<LeaderBoardDialog>("LeaderBoardDialog", canvas, bg);
		Set(board, "requestsContainer", Obj("LeaderBoardContainer", board.gameObject, true, true));
		Set(board, "requestPrefab", EngineHost.BuildAsset(() =>
		{
			GameObject entry = Obj("LeaderBoardEntry", null, true, true);
			LeaderBoardEntry script = Add<LeaderBoardEntry>(entry);
			Set(script, "usernameText", Text("EntryName", entry));
			Set(script, "scoreText", Text("EntryScore", entry));
			Set(script, "positionText", Text("EntryPosition", entry));
			Set(script, "userpicImage", Image("EntryPicture", entry));
			return entry;
		}));
		Button("LeaderBoardCloseButton", board.gameObject, board, "DismissDialog");

		// MapFacebook is wired last, once every dialog it refers to exists.
		Set(map, "levelSelDialog", levelDialog);
		Set(map, "settingsBar", bar);
		Set(map, "bonusWheel", wheel);
		Set(map, "leaderBoardButton", Button("LeaderBoardButton", canvas, map, "ShowLeaderboard", null, false));
		Set(map, "introDialog", intro);
		Set(map, "settingsDialog", settings);
		Set(map, "buyItemDialog", buy);
		Set(map, "IAPDialog", iap);
		Set(map, "dialogBg", bg);
		Set(map, "livesDialog", lives);
		Set(map, "appRequestsDialog", accept);
		Set(map, "leaderBoardDialog", board);
		Set(map, "inviteFriendsDialog", invite);
		Set(map, "levelsMenu", menu);
	}

	static void Level()
	{
		GameObject cameraObject = Obj("MainCamera");
		// Unity's Camera.main looks for this tag.
		cameraObject.tag = "MainCamera";
		Camera camera = Add<Camera>(cameraObject);
		Add<Scissor>(cameraObject);
		EventSystem eventSystem = Add<EventSystem>(Obj("EventSystem"));

		GameObject board = Obj("GameBoard");
		// Lookups by the "GameController" tag find this object.
		board.tag = "GameController";
		GameController game = Add<GameController>(board);

		GameObject canvas = Obj("GameCanvas", null, true, true);
		UISpecialsScript ui = Add<UISpecialsScript>(canvas);
		GameObject bg = Obj("DialogBg", canvas, false, true);

		// The texts and panels PlayTutorial finds by name; the first result panel is "Results".
		GameObject[] centers = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// The panels are named "Results", "Results2" and "Results3". They sit at x = -3, 0 and
			// 3, all at y = 7.
			GameObject panel = Obj(i == 0 ? "Results" : "Results" + (i + 1), canvas, false, true);
			panel.transform.position = new Vector3(i * 3 - 3, 7, 0);
			ExitAnimator(panel);
			// Session.ShowLevel finds ResultCenter1 to ResultCenter3 by name and reads their
			// children as the target shapes.
			centers[i] = Obj("ResultCenter" + (i + 1), panel, true, true);
		}
		GameObject extras = Obj("Extras", canvas, true, true);
		GameObject scoreBar = Obj("ScoreLevelBar", extras);
		Add<SpriteRenderer>(scoreBar);
		Animator[] stars = new Animator[3];
		// The stars start inactive. ShowLevel counts as earned only those that GameObject.Find can
		// reach.
		for (int i = 0; i < 3; i++) stars[i] = ExitAnimator(Obj("Star" + (i + 1), extras, false, true));
		Text score = Text("CurrentScore", canvas, "0");
		Text patternsLeft = Text("LeftPatterns", canvas);
		Text movesLeft = Text("MovesLeft", canvas);
		movesLeft.transform.position = new Vector3(-3, 6, 0);

		GameObject specials = Obj("SpecialsPanel", canvas, true, true);
		Animator specialsAnimator = ExitAnimator(specials);
		// These two arrays are parallel, and their order is the same as specialsIcons,
		// specialsTitles and specialsDesc below. ui receives buttons 1 to 5 by this index; the
		// Moves button at index 0 is not handed over.
		string[] specialNames = { "Moves", "Skip", "Swap", "Joker", "CandyCane", "Bomb" };
		string[] specialMethods = { "SpecialAddMoves", "SpecialSkipRound", "SpecialShuffleRound", "SpecialJoker", "SpecialCandyCane", "SpecialBomb" };
		Button[] specialButtons = new Button[6];
		Text[] specialTexts = new Text[6];
		for (int i = 0; i < 6; i++)
		{
			specialButtons[i] = Button(specialNames[i] + "SpecialButton", specials, ui, specialMethods[i]);
			specialTexts[i] = Text(specialNames[i] + "SpecialCount", specialButtons[i].gameObject);
		}
		// The listener for this button is added further down, once the pause dialog exists.
		Button menuButton = Button("MenuButton", canvas, null, null);

		IAPDialog iap = IapDialog(canvas, bg);
		// Like the wheel, this dialog gets its background through its DialogBg field rather than
		// through Dialog.
		GameDialog gameDialog = Dialog<GameDialog>("GameDialog", canvas, null);
		Set(gameDialog, "DialogBg", bg);
		Set(gameDialog, "uiSpecialsScript", ui);
		Set(gameDialog, "titleText", Text("GameDialogTitle", gameDialog.gameObject));
		Set(gameDialog, "textScore", Text("GameDialogScore", gameDialog.gameObject));
		Button next = Button("NextButton", gameDialog.gameObject, gameDialog, "PlayNextLevel");
		Set(gameDialog, "nextButton", next.gameObject);
		Set(gameDialog, "nextButtonText", Label(next, "Next"));
		Set(gameDialog, "menuButton", Button("GameMenuButton", gameDialog.gameObject, gameDialog, "ExitToMenu").gameObject);
		Set(gameDialog, "replayButton", Button("ReplayButton", gameDialog.gameObject, gameDialog, "RePlayCurrentLevel").gameObject);
		Button("BuyLivesButton", gameDialog.gameObject, gameDialog, "ShowBuyLivesDialog");
		GameObject[] scoreStars = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			scoreStars[i] = Obj("ScoreStar" + (i + 1), gameDialog.gameObject, true, true);
			Add<Animator>(scoreStars[i]);
		}
		Set(gameDialog, "scoreStars", scoreStars);
		Set(gameDialog, "ScoreRibbon", Obj("ScoreRibbon", gameDialog.gameObject, true, true));

		PauseDialog pause = Dialog<PauseDialog>("PauseDialog", canvas, bg);
		Set(pause, "gameController", game);
		Button("ResumeButton", pause.gameObject, pause, "DismissDialog");
		Button("QuitLevelButton", pause.gameObject, pause, "LoadMenu");
		Button("ExitAppButton", pause.gameObject, pause, "ExitApp");
		EngineHost.AddPersistentListener(menuButton.onClick, pause, "ShowDialog");

		ContinueDialog continueDialog = Dialog<ContinueDialog>("ContinueDialog", canvas, bg);
		Set(continueDialog, "gameController", game);
		Set(continueDialog, "uiSpecialsScript", ui);
		Set(continueDialog, "iapDialog", iap);
		Text("ContinueText", continueDialog.gameObject, "Out of moves! Play 5 more?");
		Button("ContinueButton", continueDialog.gameObject, continueDialog, "ContinueGame");
		Button("GiveUpButton", continueDialog.gameObject, continueDialog, "GiveUp");

		GameObject cheerObject = Obj("CheerText", canvas, false, true);
		Add<Animator>(cheerObject);
		// The true argument means the same as onlyDeactivate in EffectPrefab.
		Lifetime(cheerObject, 1.5f, true);
		CheerText cheer = Add<CheerText>(cheerObject);
		Set(cheer, "cheerText", Text("CheerWord", cheerObject));

		IntroNewSpecial introSpecial = Dialog<IntroNewSpecial>("IntroSpecialDialog", canvas, bg);
		GameObject iconHolder = Obj("IntroIconHolder", introSpecial.gameObject, true, true);
		Set(introSpecial, "iconImage", Image("IntroIcon", iconHolder));
		Set(introSpecial, "descText", Text("IntroDesc", introSpecial.gameObject));
		Set(introSpecial, "frozenOverlay", Obj("FrozenOverlay", iconHolder, false, true));
		introSpecial.nextButton = Button("IntroNextButton", introSpecial.gameObject, introSpecial, "DismissDialog");
		introSpecial.nextButtonText = Label(introSpecial.nextButton, "Ok");

		SettingsDialog settings = SettingsDialogObject(canvas, bg);
		IntroDialog intro = IntroDialogObject(canvas, bg);
		// In a level the music button calls SetMusicGame, not SetMusic.
		SettingsBar bar = SettingsBarObject(canvas, false, "SetMusicGame", settings);
		Button("HelpButton", bar.gameObject, intro, "ShowDialog");
		Button("SettingsButton", canvas, bar, "ShowBarMap");
		BuyItemDialog buy = BuyDialog(canvas, bg, iap);
		// Passing a null target makes the close button call the dialog's own DismissDialog.
		LivesDialog lives = LivesDialogObject(canvas, bg, iap, null, "DismissDialog");

		GameObject bonusResults = Obj("BonusResults", canvas, false, true);
		Add<Animator>(bonusResults);
		Button("BonusPatternButton", bonusResults, ui, "ShowBonusLevelPattern");
		GameObject mixer = Obj("Mixer", canvas, false, true);
		Lifetime(mixer, 1f, true);
		GameObject eat = Obj("Eat", canvas, false, true);
		Lifetime(eat, 1f, true);
		GameObject movesAdd = Obj("MovesAdd", canvas, false, true);
		Lifetime(movesAdd, 1f, true);
		Button replayTutorial = Button("ReplayTutorialButton", canvas, ui, "ShowTutorial", null, false);

		ui.livesDialog = lives;
		ui.continueDialog = continueDialog;
		Set(ui, "replayTutorialButton", replayTutorial);
		Set(ui, "settingsBar", bar);
		Set(ui, "introDialog", intro);
		Set(ui, "settingsDialog", settings);
		Set(ui, "introSpecialDialog", introSpecial);
		Set(ui, "dialogBg", bg);
		Set(ui, "skipPatternButton", specialButtons[1]);
		Set(ui, "shuffleButton", specialButtons[2]);
		Set(ui, "jokerButton", specialButtons[3]);
		Set(ui, "candyCaneButton", specialButtons[4]);
		Set(ui, "bombButton", specialButtons[5]);
		Set(ui, "bonusGameResultContainer", bonusResults);
		Set(ui, "iabDialog", iap);
		Set(ui, "starsAnimators", stars);
		Set(ui, "bonusPanelAnimator", specialsAnimator);
		Set(ui, "gameOverDialog", gameDialog);
		Set(ui, "pauseDialog", pause);
		// Icons, titles and descriptions have seven entries, the six specials followed by the
		// life. The intro descriptions have only the six specials.
		Set(ui, "specialsIcons", new[] { Sprite("icon_moves"), Sprite("icon_skip"), Sprite("icon_swap"), Sprite("icon_joker"), Sprite("icon_candycane"), Sprite("icon_bomb"), Sprite("icon_life") });
		Set(ui, "specialsTitles", new[] { "+5 Moves", "Skip Pattern", "Swap", "Joker", "Candy Cane", "Bomb", "Life" });
		Set(ui, "specialsDesc", new[] { "Five more moves", "Skip the first pattern", "Swap two symbols", "A joker fits any pattern", "Tap the cane to shuffle the board", "Tap the bomb to blast around it", "One more life" });
		Set(ui, "specialsIntroDesc", new[] { "Out of moves? Take five more", "Skip a pattern you can't make", "Swap any two symbols", "A joker fits any pattern", "Tap a candy cane to shuffle the board", "Tap a bomb to blast the cells around it" });
		Set(ui, "frozenIcon", Sprite("icon_frozen"));
		Set(ui, "frozenDesc", "A frozen cell locks its row and column until a pattern frees it");
		Set(ui, "sugarSweetIcon", Sprite("icon_crusher"));
		Set(ui, "sugarSweetDesc", "Crusher candies clear more cells when they are part of a pattern");
		Set(ui, "specialLevelDesc", "Shift the rows and columns until the board looks like this picture");
		Set(ui, "gameController", game);
		Set(ui, "mixerObject", mixer);
		Set(ui, "eatGameObject", eat);
		Set(ui, "movesObject", movesAdd);
		Set(ui, "specialsTexts", specialTexts);
		Set(ui, "buyItemDialog", buy);
		Set(ui, "eventSystem", eventSystem);

		GameObject[] markers = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			// The swap markers are children of the board, not of the canvas, and start inactive.
			markers[i] = Obj("SwapMarker" + (i + 1), board, false);
			ExitAnimator(markers[i]);
		}
		GameObject start = Obj("BoardStart", board);
		GameObject end = Obj("BoardEnd", board);
		// This prefab is built as an asset and is not placed in the scene.
		GameObject bonusResult = EngineHost.BuildAsset(() => Image("BonusResult", null).gameObject);

		GameController.UiElements elements = new GameController.UiElements
		{
			scoreText = score,
			remainingSetsText = patternsLeft,
			remainingMovesText = movesLeft,
			scoreLevelBar = scoreBar,
			gameDialog = gameDialog,
			descDialog = pause,
			SpecialsContainer = specials,
			uiSpecialsEffects = ui
		};
		Set(game, "continueDialog", continueDialog);
		Set(game, "cheerText", cheer);
		Set(game, "swapSymbolMarkers", markers);
		Set(game, "backgroundTilePrefab", SpritePrefab("BackgroundTile", false));
		Set(game, "backgroundTileSprites", new[] { Sprite("tile_edge"), Sprite("tile_corner"), Sprite("tile_fill") });
		Set(game, "addBonusExtraEffectPrefab", EffectPrefab("AddBonusEffect", 1.5f, false));
		Set(game, "uiElements", elements);
		Set(game, "mCamera", camera);
		// There are eight entries, the last one null, and the eight flags on the next line match
		// them index for index.
		Set(game, "extrasSprites", new[] { Sprite("crusher_row"), Sprite("crusher_col"), Sprite("crusher_same"), Sprite("crusher_diag1"), Sprite("crusher_diag2"), Sprite("crusher_range"), Sprite("crusher_random"), null });
		Set(game, "crusherExtrasAnimations", new[] { true, true, true, true, true, true, true, true });
		Set(game, "gameSprites", Sprites("symbol", 8));
		Set(game, "jokerSprite", Sprite("joker"));
		Set(game, "bombSprite", Sprite("bomb"));
		Set(game, "coneSprite", Sprite("candycane"));
		Set(game, "resultSprites", Sprites("result", 8));
		Set(game, "resultSpriteSame", Sprite("result_same"));
		Set(game, "resultSymbolPrefab", EngineHost.BuildAsset(() => Image("ResultSymbol", null).gameObject));
		Set(game, "freezSymbolPrefab", SpritePrefab("Lock", true));
		Set(game, "candyCaneSymbolPrefab", SpritePrefab("CandyCane", false));
		Set(game, "extrasSymbolPrefab", SpritePrefab("Extra", true));
		Set(game, "startGameObj", start);
		Set(game, "endGameObj", end);
		Set(game, "resultsCenterGameObj", centers);
		GameObject[] arcs = new GameObject[8];
		GameObject[] destroyEffects = new GameObject[8];
		// Each pass builds a separate asset. The arc builder does not use i, so the eight arcs are
		// alike, while the effects are named DestroyEffect0 to DestroyEffect7.
		for (int i = 0; i < 8; i++)
		{
			arcs[i] = EngineHost.BuildAsset(() =>
			{
				GameObject arc = Obj("Arc");
				Add<ArcReactor_Arc>(arc);
				Lifetime(arc, 0.5f, false);
				return arc;
			});
			destroyEffects[i] = EffectPrefab("DestroyEffect" + i, 0.5f, true);
		}
		Set(game, "arcLineObject", arcs);
		Set(game, "bombEffectObject", EffectPrefab("BombEffect", 1.2f, false));
		Set(game, "symbolDestroyPrefabs", destroyEffects);
		Set(game, "gridLinePrefab", EngineHost.BuildAsset(() =>
		{
			GameObject line = Obj("GridLine");
			Add<LineRenderer>(line);
			return line;
		}));
		Set(game, "bonusGameResultPrefab", bonusResult);
		Set(game, "bonusGameResultContainer", bonusResults);
		// Session.Board takes the width of this renderer's bounds as the size of one cell.
		Set(game, "gameSymbolPrefab", EngineHost.BuildAsset(() =>
		{
			GameObject symbol = Obj("Symbol");
			SpriteRenderer renderer = Add<SpriteRenderer>(symbol);
			renderer.sprite = Sprite("symbol");
			Add<BoxCollider2D>(symbol);
			SymbolController controller = Add<SymbolController>(symbol);
			Set(controller, "sprRenderer", renderer);
			Set(controller, "anim", Add<Animator>(symbol));
			return symbol;
		}));
		Set(game, "moveBonusEffectPrefab", EngineHost.BuildAsset(() =>
		{
			GameObject effect = Obj("MovesBonus");
			Add<SpriteRenderer>(effect);
			Set(Add<MovesBonusObject>(effect), "anim", ExitAnimator(effect));
			return effect;
		}));
	}

	/// <summary>
	/// The tutorial overlay: its texts, its 5x5 grid and its background canvas.
	/// </summary>
	static GameObject Tutorial()
	{
		GameObject tutorial = Obj("Tutorial", null, true, true);
		PlayTutorial script = Add<PlayTutorial>(tutorial);
		GameObject background = Obj("TutorialBG", tutorial, true, true);
		Add<Canvas>(background);
		Set(script, "tutorialBG", background);
		Set(script, "tutorialSet2", Obj("TutorialSet2", tutorial, false, true));
		GameObject grid = Obj("TutorialGrid", tutorial, false, true);
		Set(script, "gameGrid", grid);
		PlayTutorial.TutoriaGrid[] rows = new PlayTutorial.TutoriaGrid[5];
		for (int r = 0; r < 5; r++)
		{
			rows[r] = new PlayTutorial.TutoriaGrid { cols = new GameObject[5] };
			for (int c = 0; c < 5; c++)
			{
				// The name is row then column, so r = 2, c = 3 gives "TutorialCell23". Cells are
				// 100 units apart in both directions.
				rows[r].cols[c] = Image("TutorialCell" + r + c, grid).gameObject;
				rows[r].cols[c].transform.localPosition = new Vector3(c * 100, r * 100, 0);
			}
		}
		script.rows = rows;
		GameObject[] matches = new GameObject[5];
		// The five match images start inactive.
		for (int i = 0; i < 5; i++) matches[i] = Image("TutorialMatch" + (i + 1), grid, false).gameObject;
		Set(script, "resultsOnBoard", matches);
		string[] texts =
		{
			"Make the pattern shown here on the board",
			"Special candies help you when patterns get hard",
			"Clear patterns one after another to fill the score bar",
			"Drag a row or a column: it wraps around the board",
			"Use the specials when you are stuck",
			"This is your score",
			"These are the patterns left to make",
			"These are the moves you have left",
		};
		// Eight texts, named TutorialText1 to TutorialText8, all starting inactive and kept in
		// this order.
		Text[] tutorialTexts = new Text[texts.Length];
		for (int i = 0; i < texts.Length; i++) tutorialTexts[i] = Text("TutorialText" + (i + 1), tutorial, texts[i], false);
		Set(script, "tutorialText", tutorialTexts);
		return tutorial;
	}

	/// <summary>
	/// The active flag decides whether the bar is shown when the scene starts. A null settings
	/// dialog leaves out the SettingsDialogButton.
	/// </summary>
	static SettingsBar SettingsBarObject(GameObject parent, bool active, string musicMethod, SettingsDialog settings)
	{
		GameObject go = Obj("SettingsBar", parent, active, true);
		Animator anim = Add<Animator>(go);
		Add<ObjectDisabler>(go);
		// Animation events call methods on components of the animated object itself.
		// ObjectDisabler on this same object is therefore what receives DisableObject when the
		// "exitMap" event fires.
		EngineHost.AddAnimationEvent(anim, "exitMap", "DisableObject");
		SettingsBar bar = Add<SettingsBar>(go);
		Set(bar, "soundOnButton", Button("SoundButton", go, bar, "SetSound", true).GetComponent<Image>());
		Set(bar, "musicOnButton", Button("MusicButton", go, bar, musicMethod, true).GetComponent<Image>());
		// In both pairs, index 0 is the off sprite and index 1 the on sprite.
		Set(bar, "soundSprites", new[] { Sprite("sound_off"), Sprite("sound_on") });
		Set(bar, "musicSprites", new[] { Sprite("music_off"), Sprite("music_on") });
		if (settings != null) Button("SettingsDialogButton", go, settings, "ShowDialog");
		return bar;
	}

	static SettingsDialog SettingsDialogObject(GameObject parent, GameObject bg)
	{
		SettingsDialog settings = Dialog<SettingsDialog>("SettingsDialog", parent, bg);
		Button notifications = Button("NotificationsButton", settings.gameObject, settings, "ToggleNotifications");
		Set(settings, "notificationButton", notifications);
		Set(settings, "notificationButtonText", Label(notifications, ""));
		Button("RestoreButton", settings.gameObject, settings, "RestorePurchases");
		Button("SettingsCloseButton", settings.gameObject, settings, "DismissDialog");
		return settings;
	}

	static IntroDialog IntroDialogObject(GameObject parent, GameObject bg)
	{
		IntroDialog intro = Dialog<IntroDialog>("IntroDialog", parent, bg);
		Text("IntroText", intro.gameObject, "Drag rows and columns to make the patterns before the moves run out");
		Button("IntroCloseButton", intro.gameObject, intro, "DismissDialog");
		return intro;
	}

	/// <summary>
	/// Each scene builds its own copy of this dialog. BuyCoins gets 0, 1 or 2 for the small, medium
	/// and large pack.
	/// </summary>
	static IAPDialog IapDialog(GameObject parent, GameObject bg)
	{
		IAPDialog iap = Dialog<IAPDialog>("IAPDialog", parent, bg);
		Set(iap, "coinsText", Text("IAPCoinsText", iap.gameObject));
		Button("BuyCoinsSmallButton", iap.gameObject, iap, "BuyCoins", 0);
		Button("BuyCoinsMediumButton", iap.gameObject, iap, "BuyCoins", 1);
		Button("BuyCoinsLargeButton", iap.gameObject, iap, "BuyCoins", 2);
		Button("BuyProButton", iap.gameObject, iap, "BuyPro");
		Button("IAPCloseButton", iap.gameObject, iap, "DismissDialog");
		return iap;
	}

	static BuyItemDialog BuyDialog(GameObject parent, GameObject bg, IAPDialog iap)
	{
		BuyItemDialog buy = Dialog<BuyItemDialog>("BuyItemDialog", parent, bg);
		Set(buy, "iconImage", Image("BuyIcon", buy.gameObject));
		Set(buy, "titleText", Text("BuyTitle", buy.gameObject));
		Set(buy, "descText", Text("BuyDesc", buy.gameObject));
		Set(buy, "priceText", Text("BuyPrice", buy.gameObject));
		Set(buy, "iapDialog", iap);
		Button("BuyButton", buy.gameObject, buy, "BuyItem");
		Button("BuyCloseButton", buy.gameObject, buy, "DismissDialog");
		return buy;
	}

	/// <summary>
	/// A null dismissTarget falls back to the dialog itself.
	/// </summary>
	static LivesDialog LivesDialogObject(GameObject parent, GameObject bg, IAPDialog iap, Object dismissTarget, string dismissMethod)
	{
		LivesDialog lives = Dialog<LivesDialog>("LivesDialog", parent, bg);
		Set(lives, "iapDialog", iap);
		Text("NoLivesText", lives.gameObject, "No lives left");
		Button("BuyLifeButton", lives.gameObject, lives, "BuyLife");
		Button("AskFriendsButton", lives.gameObject, lives, "AskFriends");
		Button("LivesCloseButton", lives.gameObject, dismissTarget ?? lives, dismissMethod);
		return lives;
	}

	/// <summary>
	/// The sprite is the prefab name in lower case, so "BackgroundTile" uses "backgroundtile" and
	/// "CandyCane" uses "candycane".
	/// </summary>
	static GameObject SpritePrefab(string name, bool animated)
	{
		return EngineHost.BuildAsset(() =>
		{
			GameObject go = Obj(name);
			Add<SpriteRenderer>(go).sprite = Sprite(name.ToLowerInvariant());
			if (animated) Add<Animator>(go);
			return go;
		});
	}

	/// <summary>
	/// Lifetime receives onlyDeactivate as passed here.
	/// </summary>
	static GameObject EffectPrefab(string name, float lifetime, bool onlyDeactivate)
	{
		return EngineHost.BuildAsset(() =>
		{
			GameObject go = Obj(name);
			Add<SpriteRenderer>(go);
			Lifetime(go, lifetime, onlyDeactivate);
			return go;
		});
	}

	/// <summary>
	/// The button must have a first child, and that child must carry a Text. GetChild throws when
	/// the button has no children.
	/// </summary>
	static Text Label(Button button, string text)
	{
		Text label = button.transform.GetChild(0).GetComponent<Text>();
		label.text = text;
		return label;
	}
}
