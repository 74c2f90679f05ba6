/*
 * Runs a sliding-symbol puzzle board in Unity: a noRows by noCols grid framed by a one-cell ring
 * of copies of the opposite edge, so a dragged row or column appears to wrap around. Awake and
 * Start size the grid from DataManager, build the object pools and lay out the symbols, the ring
 * and the background tiles. Update feeds touch or mouse drags into updateLevelObjects, which
 * re-indexes the row or column through the Shift methods; MoveByOne or SnapToCenter then ease it
 * onto the grid, and ClearResultBoard may spend a move and start the CheckResult coroutine.
 * CheckResult clears the matches found by GameLogic, following crusher chains breadth-first, draws
 * new target patterns through FindResult and runs one RowFallCoroutine per emptied column, while
 * CheckSides resyncs the ring after each change. The stallMovement flag and the processedCols,
 * processedShuffleElements and processedResultsElements counters keep input and the power-up
 * methods out while these coroutines run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>
/// Awake centres the whole grid on this transform's position, so moving the object moves the board.
/// </summary>
public class GameController : MonoBehaviour {

	/// <summary>
	/// Shown by ShowGameOverDialog when a game ends neither won nor quit; ContinueGame clears
	/// gameOver so input is read again.
	/// </summary>
	[SerializeField]
	private ContinueDialog continueDialog;

	/// <summary>
	/// Given the peak score multiplier after each clearing pass in CheckResult and
	/// CheckResultForSymbol.
	/// </summary>
	[SerializeField]	
	private CheerText cheerText;

	/// <summary>
	/// Index 0 marks the first symbol picked in swap mode and index 1 the second; CheckDoSwap shows
	/// and moves them, and fires "exit" on both once the swap is made.
	/// </summary>
	[SerializeField]
	private GameObject[] swapSymbolMarkers;

	[SerializeField]
	private GameObject backgroundTilePrefab;

	/// <summary>
	/// Index 0 is used for the ring's edge tiles, index 1 for its four corners and index 2 for the
	/// filler tiles Start lays around the ring.
	/// </summary>
	[SerializeField]
	private Sprite[] backgroundTileSprites;

	/// <summary>
	/// Instantiated, not pooled, by AddBonusAnimation and destroyed about one second later.
	/// </summary>
	[SerializeField]
	private GameObject addBonusExtraEffectPrefab;
    
	[SerializeField]
	private UiElements uiElements;

	/// <summary>
	/// Converts pointer positions to world space for the drag deltas and is handed to every arc
	/// effect; the hit tests use Camera.main instead.
	/// </summary>
	[SerializeField]
	private Camera mCamera;


	/// <summary>
	/// Indexed by crusher index from crusherExtrasFlags; a null entry still sets the symbol's bit
	/// in AddExtrasFromFlag but creates no overlay object.
	/// </summary>
	[SerializeField]
	private Sprite[]  extrasSprites;

	public Sprite[] ExtrasSprites {
		get {
			return this.extrasSprites;
		}
	}

	public bool GameStarted {
		get {
			return this.gameStarted;
		}
	}

	public bool GameOver {
		get {
			return this.gameOver;
		}
	}

	/// <summary>
	/// Indexed by a symbol's sprite index: true lets that symbol's crusher overlays play their
	/// "enter" animation.
	/// </summary>
	[SerializeField]
	private bool[] crusherExtrasAnimations;

	/// <summary>
	/// Indexed by SpriteIndex everywhere; its length sizes crusherExtrasFlags and is the fallback
	/// for gameSpritesCount. AssignExtras fills eight entries, so it needs at least eight sprites.
	/// </summary>
	[SerializeField]
	private Sprite[] gameSprites;


	/// <summary>
	/// jokerSprite, bombSprite and coneSprite are put on a symbol by AddBonusAnimation after the
	/// matching power-up picks it; a tapped cone gets its gameSprites entry back in
	/// CheckBombClicked.
	/// </summary>
	[SerializeField]
	private Sprite jokerSprite;

	[SerializeField]
	private Sprite bombSprite;

	[SerializeField]
	private Sprite coneSprite;

	[SerializeField]
	private Sprite[] gameSpritesSpecials;

	/// <summary>
	/// Drawn by EnableResultsDelaid for each target pattern cell, indexed by sprite index; Awake
	/// also caps gameSpritesCount at its length.
	/// </summary>
	[SerializeField]
	private Sprite[] resultSprites;

	[SerializeField]
	private Sprite resultSpriteSame;

	/// <summary>
	/// Spacing between pattern cells in EnableResultsDelaid: the column step is the cell width plus
	/// 0.4*4.2 = 1.68, the row step the cell height plus 0.4.
	/// </summary>
	private float resultsPadding = 0.4f;

	[SerializeField]
	private GameObject resultSymbolPrefab;

	/// <summary>
	/// Pooled lock overlay; each locked symbol holds its instance in ExtrasLockObject so swaps and
	/// falls can move it along.
	/// </summary>
	[SerializeField]
	private GameObject freezSymbolPrefab;

	[SerializeField]
	private GameObject candyCaneSymbolPrefab;


	/// <summary>
	/// Pooled overlay made for each crusher bit that has a sprite; AddExtrasFromFlag parents it to
	/// the symbol so it moves with it.
	/// </summary>
	[SerializeField]
	private GameObject extrasSymbolPrefab;


	/// <summary>
	/// Start places this on the centre of cell (1,1) and endGameObj on cell (noRows, noCols).
	/// </summary>
	[SerializeField]
	private GameObject startGameObj;

	[SerializeField]
	private GameObject endGameObj;

	/// <summary>
	/// One container per result set; Start activates the parents of the first NoResultsSets
	/// entries, and pattern cells are parented under these containers.
	/// </summary>
	[SerializeField]

	private GameObject[] resultsCenterGameObj;

	/// <summary>
	/// One arc prefab per sprite index: CreateCrushEffects picks the pooler by the crushing
	/// symbol's SpriteIndex, and symbolDestroyPrefabs is indexed the same way by ShowDestroyEffect.
	/// </summary>
	[SerializeField]
	private GameObject[] arcLineObject;

	/// <summary>
	/// Instantiated at a bomb crusher's position in the clearing coroutines, each time followed by
	/// a 1.2 second wait.
	/// </summary>
	[SerializeField]
	private GameObject bombEffectObject;

	[SerializeField]
	private GameObject[] symbolDestroyPrefabs;

	/// <summary>
	/// Instantiated once per inner grid line by SetupGridLines; these lines are not pooled.
	/// </summary>
	[SerializeField]
	private GameObject gridLinePrefab;

	/// <summary>
	/// Bonus levels draw the target board as UI images from this prefab inside
	/// bonusGameResultContainer.
	/// </summary>
	[SerializeField]
	private GameObject bonusGameResultPrefab;

	[SerializeField]
	private GameObject bonusGameResultContainer;

	[SerializeField]
	private GameObject gameSymbolPrefab;

	/// <summary>
	/// Effect that flies from the moves counter to a board cell in ShowFlyEffectCoroutine.
	/// </summary>
	[SerializeField]
	private GameObject moveBonusEffectPrefab;


	/// <summary>
	/// Renderer of the symbol prefab, not of an instance; its bounds size is the cell size used by
	/// all grid geometry.
	/// </summary>
	private SpriteRenderer gameSymbolRender;
	
	/// <summary>
	/// Centre of cell (1,1): the anchor that snapping compares against. endGameObjectPosition is
	/// the centre of cell (noRows, noCols).
	/// </summary>
	private Vector3 startGameObjectPosition;

	private Vector3 endGameObjectPosition;

	/// <summary>
	/// Jagged array of noRows+2 rows by noCols+2 columns. Indices 1..noRows and 1..noCols are
	/// playable; row 0, row noRows+1, column 0 and column noCols+1 hold copies of the opposite
	/// edge. Row numbers grow upward in world y, and the four corner slots are never filled.
	/// </summary>
	private SymbolController[][] gameSymbols;

	
	/// <summary>
	/// Release speed of a drag; Dragging keeps calling MoveByOne while its magnitude exceeds
	/// 0.0001, and ClearResultBoard zeroes it.
	/// </summary>
	private float scrollVelocity;
	private float timeTouchPhaseEnded;
	private float slideMagnitudeX;
	private float slideMagnitudeY;
	
	/// <summary>
	/// Last pointer position in world space; leftFingerMovedBy is the movement since the previous
	/// frame and is also read at release to decide a flick.
	/// </summary>
	private Vector2 leftFingerPos = Vector2.zero;
	private Vector2 leftFingerMovedBy = Vector2.zero;
	/// <summary>
	/// Drag axis: at most one of the two is set, by the first movement over the threshold, and
	/// ClearResultBoard clears both.
	/// </summary>
	private bool verticalScroll;
	private bool horizontalScroll;

	/// <summary>
	/// Defaults only; Awake overwrites noRows and noCols with DataManager's values.
	/// </summary>
	private short noCols = 3;
	
	private short noRows = 3;
	
	/// <summary>
	/// -1 means nothing is grabbed; FindClickedObject sets them to a playable cell, and
	/// ClearResultBoard resets them.
	/// </summary>
	private short selectedRow = -1;
	private short selectedCol = -1;

	/// <summary>
	/// Virtual anchor position that SmoothShiftAnimation lerps toward targetPosition; its offset
	/// from the real anchor symbol is applied to the row or column each frame.
	/// </summary>
	private Vector3 snapStartPosition;
	/// <summary>
	/// True once MoveByOne or SnapToCenter has chosen a direction and target; a shift or a finished
	/// snap clears it so the target is worked out again.
	/// </summary>
	private bool isSnapping;
	private SnapDirection snapDirection;
	/// <summary>
	/// Lerp factors per second: at 60 frames a second, 25/60 ≈ 0.42 of the remaining gap is covered
	/// per frame when snapping and 15/60 = 0.25 when moving by one.
	/// </summary>
	private float snapSmoothing = 25.0f;
	private float shiftByOneSmoothing = 15.0f;
	/// <summary>
	/// Starting refill velocity in world units per second; negative moves symbols down, and
	/// RowFallCoroutine makes it more negative each frame.
	/// </summary>
	private float fallSpeed = -13;
	/// <summary>
	/// Ranges from 1 to 10: each cleared symbol adds 0.25 through ScaleScoreLevelCoroutine, after
	/// which it decays back. topScoreMultiplier keeps the peak until the cheer text shows it.
	/// </summary>
	private float scoreMultiplier = 1 ;
	private float topScoreMultiplier = 1;

	/// <summary>
	/// Centre of cell (0,0), the origin of all grid positions; endGameGridPosition is the centre of
	/// cell (noRows+1, noCols+1).
	/// </summary>
	private Vector3 startGameGridPosition;

	private Vector3 endGameGridPosition;


	/// <summary>
	/// Mouse held flag for Dragging: set on button down and cleared on button up.
	/// </summary>
	private bool clickedOn;
	/// <summary>
	/// Snap destination for the anchor symbol, either one cell over or startGameObjectPosition.
	/// </summary>
	private Vector3 targetPosition;

	/// <summary>
	/// Direction the anchor moves during a snap; SmoothShiftAnimation uses it to tell when the
	/// target has been reached, within 0.05.
	/// </summary>
	enum SnapDirection{
		UP,DOWN,LEFT,RIGHT
	}
	/// <summary>
	/// Passed to CheckResult to say there is no bomb result, so it only checks the board.
	/// </summary>
	ArrayList dummyEmptyArrayList = new ArrayList();

	/// <summary>
	/// All pools are rebuilt in Awake, so values set on these public fields before then are
	/// replaced.
	/// </summary>
	public NewObjectPoolerScript backgroundTilesPooler;
	public NewObjectPoolerScript symbolsPooler;
	public NewObjectPoolerScript resultSymbolsPooler;
	public NewObjectPoolerScript[] crusherEffectsLinesPooler;
	public NewObjectPoolerScript freezLocksPooler;
	public NewObjectPoolerScript extrasSymbolsPooler;
	public NewObjectPoolerScript bonusGameResultPooler;
	public NewObjectPoolerScript[] destroidSymbolsPooler;
	public NewObjectPoolerScript moveBonusEffectPooler;
	public NewObjectPoolerScript candyCaneSymbolsPooler;

	private bool hasUpdatedObject = false;

	/// <summary>
	/// Set by hasLock for the grabbed cell: whether its column or its row holds a locked symbol.
	/// </summary>
	private bool colLocked;

	private bool rowLocked;

	/// <summary>
	/// Set once the chosen axis is locked; updateLevelObjects then only lets the line move inside a
	/// small dead zone around the grid.
	/// </summary>
	private bool blockMovement;

	/// <summary>
	/// Number of RowFallCoroutine runs still going; Update returns early while it is above zero.
	/// </summary>
	private short processedCols;

	/// <summary>
	/// Number of running MoveFromTo or MoveFromToRandom coroutines; the one that brings it to zero
	/// does the follow-up work.
	/// </summary>
	private short processedShuffleElements;

	/// <summary>
	/// Raised when a result pattern is queued for display and lowered when EnableResultsDelaid
	/// finishes; CheckSkipSequence refuses while it is above zero.
	/// </summary>
	private short processedResultsElements;



	/// <summary>
	/// Main busy flag: while set, touch input and every power-up entry point are refused.
	/// </summary>
	bool stallMovement;

	/// <summary>
	/// Maps a column to the sorted row numbers cleared in it; filled by CheckResult and used up by
	/// RowFallCoroutine.
	/// </summary>
	Dictionary<int, SortedList> removeCol;

	/// <summary>
	/// Sprite indexes for refills, filled by GameLogic.FindResult and shuffled; RowFallCoroutine
	/// takes them from the front and uses random sprites once it is empty.
	/// </summary>
	ArrayList generatedResult;

	/// <summary>
	/// Sign of the release velocity; MoveByOne sets it to 0 after one cell so the next target is
	/// the centre.
	/// </summary>
	private float direction;

	/// <summary>
	/// Running counts of locks and crusher symbols, checked against the level's MaxNoLocks and
	/// MaxNoCrushers and lowered when such symbols are cleared.
	/// </summary>
	private int currentNumberOfLocks;

	private int currentNumberOfExtras;

	/// <summary>
	/// Crusher bit indexes for each sprite index, filled by AssignExtras.
	/// </summary>
	private int[][] crusherExtrasFlags;


	/// <summary>
	/// Overlay rotation in degrees for each crusher index.
	/// </summary>
	private float[] crusherExtrasRotations;

	/// <summary>
	/// The order below matters: the grid size must reach GameLogic before anything sized by it, and
	/// crusherExtrasFlags must exist before AssignExtras fills it.
	/// </summary>
	void Awake () {
		// we don't have pause dialogs so we reset it to normal queue
		PauseDialog.NoDialogs = 0;
		// Created here because every CheckResult run clears it.
		dirtyBoardSymbols = new ArrayList();
		// get the no cols and rows from the settings
		noRows = DataManager.Instance.NoRows;
		noCols = DataManager.Instance.NoCols;
        
        // assign the values to the logic
        GameLogic.Instance.noRows = noRows;
        GameLogic.Instance.noCols = noCols;
		// Runs after both dimensions are assigned so GameLogic sizes its results for this grid.
		GameLogic.Instance.UpdateResultsArray();
        
        // decide the number of sprites
        gameSpritesCount = DataManager.Instance.CurrentLevel.MaxSpritesCount;
        // gameSpritesCount is the exclusive upper bound for random sprites in CreateSymbol. A
        // level value of 0, or one above the result sprite count, falls back to all gameSprites;
        // for example 5 with 8 result sprites stays 5.
        if( (gameSpritesCount > resultSprites.Length) || gameSpritesCount == 0 ){
            gameSpritesCount = (short)gameSprites.Length;
        }
        
		// create the result array
		generatedResult = new ArrayList();
		removeCol = new Dictionary<int, SortedList>();

		// assign the extras sub values
		crusherExtrasFlags = new int[gameSprites.Length][];
		// Writes entries 0 to 7, so gameSprites must hold at least eight sprites.
		AssignExtras();

		// create the object poolers
		this.backgroundTilesPooler = new NewObjectPoolerScript(this.gameObject,backgroundTilePrefab, 0, this.noRows*4+4 + this.noCols*4+4, true);
		this.crusherEffectsLinesPooler = new NewObjectPoolerScript[arcLineObject.Length];
		this.destroidSymbolsPooler = new NewObjectPoolerScript[symbolDestroyPrefabs.Length];
		// Only the prefab's renderer is read, for its bounds; it is never shown.
		gameSymbolRender = gameSymbolPrefab.GetComponent<SymbolController>().Renderer;
		symbolsPooler = new NewObjectPoolerScript (this.gameObject, gameSymbolPrefab, 0, (this.noRows+2) * (this.noCols+2), false);
		resultSymbolsPooler = new NewObjectPoolerScript (this.resultsCenterGameObj[0], resultSymbolPrefab, 0, 9, true);
		freezLocksPooler = new NewObjectPoolerScript (this.gameObject, freezSymbolPrefab, 0, 0, false);
		extrasSymbolsPooler = new NewObjectPoolerScript (this.gameObject, extrasSymbolPrefab, 0, 0, false);
		moveBonusEffectPooler = new NewObjectPoolerScript (this.gameObject, moveBonusEffectPrefab, 0, 0, false);
		candyCaneSymbolsPooler = new NewObjectPoolerScript (this.gameObject, candyCaneSymbolPrefab, 0, 0, false);

		// Pattern cell size, read once from the prefab and used as the spacing step in
		// EnableResultsDelaid.
		resultTransform= resultSymbolPrefab.GetComponent<RectTransform>();
		for( int i=0 ; i < symbolDestroyPrefabs.Length ; i++ ){
			this.destroidSymbolsPooler[i] = new NewObjectPoolerScript (this.gameObject, symbolDestroyPrefabs[i], 0, 0, false);
		}

		for( int i=0 ; i < arcLineObject.Length ; i++ ){
			this.crusherEffectsLinesPooler[i] = new NewObjectPoolerScript (this.gameObject, arcLineObject[i], 0, 0, false);
		}

		// The score bar's material drives the multiplier display through its "shaderProgress"
		// float.
		uiElements.scoreLevelMaterial = uiElements.scoreLevelBar.GetComponent<SpriteRenderer>().material;
        
        
		// Half of (noCols+1) cells to the left and below the centre: with 3 columns and 1-unit
		// cells around x = 0, cell column 0 lands at -2 and columns 1..3 at -1, 0 and 1.
		startGameGridPosition = new Vector3 (this.transform.position.x - this.gameSymbolRender.bounds.size.x*(noCols+1)/2, this.transform.position.y - this.gameSymbolRender.bounds.size.y*(noRows+1)/2, this.transform.position.z);
        
        endGameGridPosition = new Vector3 (this.transform.position.x + this.gameSymbolRender.bounds.size.x*(noCols+1)/2, this.transform.position.y + this.gameSymbolRender.bounds.size.y*(noRows+1)/2, this.transform.position.z);

		// Uses startGameGridPosition, so it has to run after the two grid corners are set.
		this.SetupGridLines ();
        
	}
    

    
	void Start () {
        
		// One cell in from each grid corner gives the centres of the first and last playable
		// cells.
		this.startGameObjectPosition = this.startGameGridPosition + new Vector3 (this.gameSymbolRender.bounds.size.x, this.gameSymbolRender.bounds.size.y, 0);
        
        this.endGameObjectPosition = this.endGameGridPosition - new Vector3 (this.gameSymbolRender.bounds.size.x, this.gameSymbolRender.bounds.size.y, 0);

		this.startGameObj.transform.position = this.startGameObjectPosition;
        this.endGameObj.transform.position = this.endGameObjectPosition;


		// Two extra rows and columns for the wrap-around ring.
		gameSymbols = new SymbolController[this.noRows+2][];
		for( short i=0 ; i < gameSymbols.Length ; i++ ){
			gameSymbols[i] = new SymbolController[this.noCols+2];
		}
		
		// Bonus levels use fixed start and target boards; normal levels build the board from the
		// generated result patterns.
		if( DataManager.Instance.CurrentLevel.IsSpecialBonus){
			this.GenerateBonusLevel();
		}else{
            
            // Must run before FindResult, which asks GameLogic for patterns built from these
            // indexes.
            GameLogic.Instance.SetResultIndexes(resultSprites,gameSpritesCount);
            
			Dictionary<string,int> items2Add = new Dictionary<string, int>();
			// create a random game board but first find the results sprites and then go to it
			setIndexes = new HashSet<int>(); 
			// Sets 0 to NoResultsSets-1 become active, so resultsCenterGameObj needs at least that
			// many entries.
			for( int i=0 ; i < DataManager.Instance.CurrentLevel.NoResultsSets ; i++ ){
				setIndexes.Add(i);
				resultsCenterGameObj[i].transform.parent.gameObject.SetActive(true);
			}
            
            
			// A null board asks for fresh patterns; items2Add comes back mapping a cell key to the
			// sprite index Start must place there.
			this.FindResult(null, out items2Add);

			Dictionary<string, int> index2Extras = new Dictionary<string, int> ();
			Dictionary<string, int> index2Lock = new Dictionary<string, int> ();
			// Decides which playable cells start with crusher extras and which start locked.
			this.MapRandomElements (index2Extras, index2Lock);

			for( short i=1 ; i <= noRows ; i++ ){
				for( short j=1 ; j <= noCols ; j++ ){
					// A 0 still lets CreateSymbol add extras at random, up to MaxNoCrushers, so
					// cells not picked here can also get crushers.
					int hasExtras = 0;
					int hasLock = 0;
					// Cell keys are the row and column joined as text: row 2, column 3 becomes
					// "23".
					if( index2Extras.ContainsKey(i+"" + j)){
						hasExtras = 1;
					}

					if( index2Lock.ContainsKey(i+"" + j)){
						hasLock = 1;
					}

					// Cells without an assigned sprite pass -1 and get a random one.
					if( items2Add.Count > 0 && items2Add.ContainsKey(i+"" + j) ){
						this.CreateSymbol(i, j, items2Add[i+"" + j],hasExtras,hasLock);
						items2Add.Remove(i+"" + j);
					}else{
						this.CreateSymbol(i, j, -1,hasExtras,hasLock);
					}
				}
			}
		}

		// The left ring column copies column noCols and the right one copies column 1, with lock
		// and extras flags, so a row shifted either way shows the symbol that wraps in.
		for( short i=1 ; i <= noRows ; i++ ){
			this.CreateSymbol(i, 0,gameSymbols[i][noCols].SpriteIndex, gameSymbols[i][noCols].ExtrasFlag, gameSymbols[i][noCols].IsLocked?1:0);
			this.CreateSymbol(i, noCols+1, gameSymbols[i][1].SpriteIndex, gameSymbols[i][1].ExtrasFlag, gameSymbols[i][1].IsLocked?1:0);
			this.CreateBackgroundTile(i, noCols+1,  -90, backgroundTileSprites[0]);
			this.CreateBackgroundTile(i, 0, 90, backgroundTileSprites[0]);
		}
		
		// Row 0 copies the top row noRows and row noRows+1 copies row 1, so columns wrap the same
		// way.
		for( short j=1 ; j <= noCols ; j++ ){
			this.CreateSymbol(0, j, gameSymbols[noRows][j].SpriteIndex, gameSymbols[noRows][j].ExtrasFlag, gameSymbols[noRows][j].IsLocked?1:0);
			this.CreateSymbol(noRows+1, j, gameSymbols[1][j].SpriteIndex, gameSymbols[1][j].ExtrasFlag, gameSymbols[1][j].IsLocked?1:0);
			this.CreateBackgroundTile(noRows+1, j,  0, backgroundTileSprites[0]);
			this.CreateBackgroundTile(0, j, 180, backgroundTileSprites[0]);
		}
		
		// The four corner tiles use sprite 1 and are turned to face outward; the corner symbol
		// slots stay empty.
		this.CreateBackgroundTile(noRows+1, noCols+1, -90, backgroundTileSprites[1]);
		this.CreateBackgroundTile(noRows+1, 0,  0, backgroundTileSprites[1]);
		this.CreateBackgroundTile(0, 0, 90, backgroundTileSprites[1]);
        this.CreateBackgroundTile(0, noCols+1, 180, backgroundTileSprites[1]);
        
        // Fixed margin that sets how far filler tiles reach beyond the ring.
        short innerRows = 4;

		// Fills rows above the ring and mirrors them below: for 3 rows, i runs from 5 to 11, and
		// the mirrored rows 4-i run from -1 to -7.
		for( int i = noRows+2 ; i <= innerRows+5+(noRows+1)/2 ; i++ ){
			for( int j = 0 ; j <= noCols+1 ; j++ ){
				this.CreateBackgroundTile(i,j,0, backgroundTileSprites[2]);
				this.CreateBackgroundTile(noRows+2 - i-1,j,0, backgroundTileSprites[2]);
            }
        }

		// Fills columns right of the ring and mirrors them left: for a 3×3 grid, columns 5 to 8
		// and -1 to -4 are tiled over rows -7 to 10.
		for( int j = noCols+2 ; j <= innerRows+2+(noCols+1)/2 ; j++ ){
			for( int i = -innerRows-3 ; i <= innerRows+4+(noRows+1)/2 ; i++ ){
				this.CreateBackgroundTile(i,j,0, backgroundTileSprites[2]);
				this.CreateBackgroundTile(i,noCols+2 - j-1,0, backgroundTileSprites[2]);
            }
        }
		// MaxMoves is read from DataManager; ClearResultBoard lowers it as moves are spent.
		uiElements.remainingMovesText.text = string.Empty + DataManager.Instance.MaxMoves;
	}
	
	
	/// <summary>
	/// The board comes from SpecialLevelStart and the goal from SpecialLevelEnd, both indexed
	/// [row-1][col-1]; CheckResultBonusLevel compares the board against that goal after every move.
	/// </summary>
	public void GenerateBonusLevel(){		
		// destroy the result timer as we will not need it;
		foreach(GameObject gObject in this.resultsCenterGameObj){
				// Result set containers are only for normal levels, so any active ones are hidden.
				if(gObject.transform.parent.gameObject.activeInHierarchy){
					gObject.transform.parent.gameObject.SetActive (false);
				}
			}
        
		// The bonus goal is shown in its own container with one pooled image per cell.
		bonusGameResultContainer.SetActive (true);
		// create the bonus results pooler
		bonusGameResultPooler = new NewObjectPoolerScript (bonusGameResultContainer, bonusGameResultPrefab, noRows*noCols, noRows*noCols, false);	

		// No extras or locks: both flags stay at their default of -1.
		for( short i=1 ; i <= noRows ; i++ ){
			for( short j=1 ; j <= noCols ; j++ ){
				this.CreateSymbol(i, j,  DataManager.Instance.CurrentLevel.SpecialLevelStart[i-1][j-1]);
			}
		}

		for( short i=1 ; i <= noRows ; i++ ){
			for( short j=1 ; j <= noCols ; j++ ){
				GameObject newSpriteGameObject = bonusGameResultPooler.GetPooledObject();
				Image imageComponent= newSpriteGameObject.GetComponent<Image>();
				newSpriteGameObject.SetActive (true);//enable the pooled object
				imageComponent.sprite = this.gameSprites [DataManager.Instance.CurrentLevel.SpecialLevelEnd[i-1][j-1]];//set the sprite data
				RectTransform rectTransform = newSpriteGameObject.GetComponent<RectTransform>(); // get the rect for the sprite
				// Centres the goal grid on the container: with 3 columns, j = 1, 2 and 3 give x =
				// -1, 0 and +1 image widths, and row 1 sits lowest, as on the board.
				rectTransform.localPosition = new Vector3(rectTransform.rect.width*(-1.0f*(float)noCols/2.0f + ((float)j-0.5f)),rectTransform.rect.height*(-1.0f*(float)noRows/2.0f + ((float)i-0.5f)), newSpriteGameObject.transform.position.z);

			}
		}		

		uiElements.uiSpecialsEffects.CheckCurrentStars (true);
	}
	
	/// <summary>
	/// Draws noRows-1 horizontal and noCols-1 vertical lines between the playable cells, each
	/// reaching from the centre of ring cell 0 to the far ring cell.
	/// </summary>
	public void SetupGridLines(){
		// create the lines for the grid
		float width = 0.04f;
		// The line for row i sits half a cell below row i's centres, on the boundary with row i-1,
		// so i starts at 2.
		for( short i=2 ; i <= noRows ; i++ ){
			GameObject line = Instantiate(this.gridLinePrefab);
			line.SetActive(true);
			LineRenderer lr = line.GetComponent<LineRenderer>();
			Vector3 startPosition = GetSymbolPosition( i, 0);
			Vector3 endPosition = GetSymbolPosition( i, noCols);
			endPosition.y -= gameSymbolRender.bounds.size.y/2;
			startPosition.y = endPosition.y;
			// Stretching the end by one cell takes it from column noCols to the centre of ring
			// column noCols+1.
			endPosition.x += gameSymbolRender.bounds.size.x;
			lr.sortingOrder = -6;
			lr.SetPosition(0, endPosition);
			lr.SetPosition(1, startPosition);
			lr.SetWidth (width, width);
		}
		
		for( short i=2 ; i <= noCols ; i++ ){
			GameObject line = Instantiate(this.gridLinePrefab);
			line.SetActive(true);
			LineRenderer lr = line.GetComponent<LineRenderer>();
			Vector3 startPosition = GetSymbolPosition( 0, i);
			Vector3 endPosition = GetSymbolPosition( noRows, i);
			endPosition.x -= gameSymbolRender.bounds.size.x/2;
			startPosition.x = endPosition.x;
			endPosition.y += gameSymbolRender.bounds.size.y;
			lr.sortingOrder = -6;
			lr.SetPosition(0, endPosition);
			lr.SetPosition(1, startPosition);
			lr.SetWidth (width, width);
		}
	}
	

	// assign what crusher types exists
	public void AssignExtras () {
		// assign the crusher flags
		int index=0;
		// Entry n holds the crusher bit indexes of sprite n; the last two sprites carry two
		// crushers each, and only crusher indexes 0, 1, 3 and 4 are used.
		crusherExtrasFlags[index++] = new int[]{0};
		crusherExtrasFlags[index++] = new int[]{1};
		crusherExtrasFlags[index++] = new int[]{0};
		crusherExtrasFlags[index++] = new int[]{3};
		crusherExtrasFlags[index++] = new int[]{4};
		crusherExtrasFlags[index++] = new int[]{1};
		crusherExtrasFlags[index++] = new int[]{3, 4};
		crusherExtrasFlags[index++] = new int[]{0, 1};

		// assign the crusher rotations
		index=0;
		// Indexed by crusher index, not by sprite: the used crushers 0, 1, 3 and 4 get rotations
		// of 0, 90, 45 and -45 degrees.
		crusherExtrasRotations=new float[8];
		crusherExtrasRotations[index++] = 0;
		crusherExtrasRotations[index++] = 90;
		crusherExtrasRotations[index++] = 0;
		crusherExtrasRotations[index++] = 45;
		crusherExtrasRotations[index++] = -45;
		crusherExtrasRotations[index++] = 0;
		crusherExtrasRotations[index++] = 0;
		crusherExtrasRotations[index++] = 0;
	}


	/// <summary>
	/// Cells are numbered 1..noRows*noCols row by row. Extras go to cells that pass
	/// CrusherExtraChance, picked without repeats until MaxNoCrushers; locks get at most MaxNoLocks
	/// tries, each succeeding with LockChance.
	/// </summary>
	private void MapRandomElements(Dictionary<string, int> index2Extras,Dictionary<string, int> index2Lock){
        ArrayList lockIndexList = new ArrayList();
		ArrayList extraIndexList = new ArrayList();
		// Every cell can be locked; only cells that pass CrusherExtraChance here can get extras.
		for (int i = 1; i <= (noRows * noCols); i++) {
			lockIndexList.Add(i);
			if (UnityEngine.Random.Range (0.0f, 1.0f) <= DataManager.Instance.CurrentLevel.CrusherExtraChance) {
				extraIndexList.Add (i);
			}
		}
		
		// currentNumberOfExtras is shared with CreateSymbol, so random extras added later count
		// toward the same limit.
		while (currentNumberOfExtras < DataManager.Instance.CurrentLevel.MaxNoCrushers && extraIndexList.Count > 0) {
			int listIndex = UnityEngine.Random.Range (0, extraIndexList.Count);
			
			int index = (int)extraIndexList[listIndex];
			
			extraIndexList.RemoveAt(listIndex);
			// Turns the cell number back into row and column: with 3 columns, 6 gives row 2,
			// column 3 (6 % 3 = 0 becomes 3) and 7 gives row 3, column 1.
			int row = (int) Mathf.Ceil((float)index/(float)noCols);
			int col = index%noCols;
			col = (col == 0)?noCols:col;
			index2Extras.Add(""+row+""+col,1);
            
            currentNumberOfExtras++;
		}
		
		// The loop makes at most MaxNoLocks tries and each try can fail its LockChance roll, so
		// fewer locks than the maximum may be placed.
		for (int i = 0; currentNumberOfLocks < DataManager.Instance.CurrentLevel.MaxNoLocks && (i < DataManager.Instance.CurrentLevel.MaxNoLocks && lockIndexList.Count > 0); i++) {
			if (UnityEngine.Random.Range (0.0f, 1.0f) <= DataManager.Instance.CurrentLevel.LockChance) {
				int listIndex = UnityEngine.Random.Range (0, lockIndexList.Count);
				
				int index = (int)lockIndexList[listIndex];
				
				lockIndexList.RemoveAt(listIndex);
				int row = (int) Mathf.Ceil((float)index/(float)noCols);
				int col = index%noCols;
				col = (col == 0)?noCols:col;
				index2Lock.Add(""+row+""+col,1);
                
                currentNumberOfLocks++;
			}
		}
	}
	/// <summary>
	/// Generates new target patterns for every active set, and the refill sprites that go with
	/// them, into the generatedResult field. setPattern holds only the pattern to display for one set.
	/// </summary>
	private void FindResult(SymbolController[][] currentBoard, out Dictionary<string,int> boardItems2Add, bool updateResultsGrid=true){
		// Declared outside the loop, so a set that gets no new pattern sees the value left by the
		// previous set.
		ArrayList setPattern = null;
		boardItems2Add = null;
		boardItems2Add = new Dictionary<string, int> ();
		// Each active set runs in turn: MarkSequence may end the game, GameLogic adds its pattern
		// and refill sprites, and the container is cleared and redrawn or retired.
		foreach (int setIndex in this.setIndexes) {
			if (updateResultsGrid) {
				this.MarkSequence ();
			}

			// Counts sets beyond what the remaining sequences need: with 3 result sets and
			// NoSequences 2 after MarkSequence, 3-2-1 = 0 keeps the set; at NoSequences 1 the
			// value is 1, and the set is handed off to getNextKey and retired.
			int setsCount = GameLogic.Instance.getResultSetsCount () - DataManager.Instance.NoSequences - 1;
			int nextSet = setIndex;
			bool updateResults = updateResultsGrid;
			if (setsCount > 0) {
				nextSet = GameLogic.Instance.getNextKey (setIndex);
				updateResults = false;
			}

			if (nextSet >= 0) {
				GameLogic.Instance.FindResult (currentBoard, out setPattern, boardItems2Add, this.generatedResult, nextSet, updateResults);
			}

			// Old pattern cells are hidden before the new pattern is drawn into the same
			// container.
			if (updateResultsGrid) {
				foreach (Transform child in resultsCenterGameObj[setIndex].transform) {
					if (child.gameObject.activeInHierarchy) {
						child.gameObject.SetActive (false);
					}
				}

				// A retired set plays its container's "exit" trigger and is removed from
				// GameLogic's sets.
				if (setsCount > 0) {
					Animator anim = resultsCenterGameObj [setIndex].transform.parent.gameObject.GetComponent<Animator> ();
					if (anim != null) {
						anim.enabled = true;
						anim.SetTrigger ("exit");
					}
					GameLogic.Instance.removeFromSets (setIndex);
				} else {
					// Raised before the delayed drawing starts; EnableResultsDelaid lowers it when
					// it finishes.
					processedResultsElements++;//meaning that the object sholudn't be added in future
					if (setPattern != null){
						ArrayList extraArgs = new ArrayList ();
						extraArgs.Add (resultsCenterGameObj [setIndex]);
						extraArgs.Add (setPattern);				
						// Started by name so StopResDelaid and CheckSkipSequence can stop it by
						// the same name.
						StartCoroutine ("EnableResultsDelaid", extraArgs);
					}
				}
			}
		}

		// Refill order is randomised so pattern sprites don't always land in the same columns.
		if (this.generatedResult.Count > 0) {
			this.generatedResult = GameLogic.Instance.ShuffleList (this.generatedResult);
		}
	}

	/// <summary>
	/// Public entry points for starting or stopping the delayed pattern drawing; stopping by name
	/// ends every running copy.
	/// </summary>
	public void ShowResDelaid(ArrayList args){
		StartCoroutine ("EnableResultsDelaid", args);
	}

	public void StopResDelaid () {
		StopCoroutine ("EnableResultsDelaid");
	}

	/// <summary>
	/// Uses up one sequence; going below zero sets gameOver, and the caller decides what happens
	/// next.
	/// </summary>
	public void MarkSequence () {
		if (--DataManager.Instance.NoSequences < 0) {
			// meaning that this is the Game Over
			this.gameOver = true;
		}

		// The display never drops below 0: NoSequences of -1 and of -2 both show "0".
		int sets = (DataManager.Instance.NoSequences < -1) ? -1 : DataManager.Instance.NoSequences;
		uiElements.remainingSetsText.text = string.Empty + (sets + 1);
	}

	/// <summary>
	/// Stalls input first so nothing moves the board while the fly effects land.
	/// </summary>
	public void AddMovesScore ()
	{
		this.stallMovement = true;
		StartCoroutine ("ShowFlyEffectCoroutine");
	}

	/// <summary>
	/// Turns each remaining move, up to the board's cell count, into an effect that flies to a
	/// distinct random cell and blasts it through CheckEffectsForSymbol; the final hit also pays
	/// for any moves beyond the cap and opens the end dialog.
	/// </summary>
	public IEnumerator ShowFlyEffectCoroutine ()
	{
		ArrayList boardItemsList = new ArrayList ();
		int noItems = 0;
		for (int i = 1; i <= noRows*noCols; i++) {
			boardItemsList.Add(i);
		}
		// 3 points per move. With 12 moves on a 3×3 board, 9 effects fly: the first 8 hits add 3
		// each, and the last adds (12-9+1)*3 = 12, for 36 = 12*3 in all.
		int maxEffectsToAdd = (noRows*noCols);
		int amountToAdd = 3;
		int maxElements = Mathf.Min (DataManager.Instance.MaxMoves,maxEffectsToAdd);

		// With no moves left there is nothing to fly, so the level is logged and completed at
		// once.
		if (maxElements <= 0) {
			IABHandler.Instance.LogLevel (DataManager.Instance.CurrentLevel.Id + 1);
			//stars = 0 if the level is not successfully completed
			short stars = DataManager.Instance.CompleteLevel();
            
			// Exactly one of the two flags is true, so ShowGameOverDialog always takes its end
			// dialog branch here.
			ShowGameOverDialog ((stars >= 1), (stars < 1));
		} else {
			for (int i = 0; i < maxElements; i++) {
				// create the fly affect - update the remaining moves
				int targetRow;
				int targetCol;
				
				// Cells are drawn without repeats while any remain; this uses the same row-by-row
				// numbering as MapRandomElements.
				if (boardItemsList.Count > 0) {
					int listIndex = UnityEngine.Random.Range (0, boardItemsList.Count);
					
					int index = (int)boardItemsList [listIndex];
					
					boardItemsList.RemoveAt (listIndex);
					targetRow = (int)Mathf.Ceil ((float)index / (float)noCols);
					targetCol = index % noCols;
					targetCol = (targetCol == 0) ? noCols : targetCol;
				} else {
					targetRow = UnityEngine.Random.Range (1, noRows + 1);
					targetCol = UnityEngine.Random.Range (1, noCols + 1);
				}
				
				Vector3 endPosition= this.GetSymbolPosition(targetRow, targetCol);
				
				GameObject newObject = moveBonusEffectPooler.GetPooledObject ();
				newObject.SetActive (true);
				MovesBonusObject movesBonusScript = newObject.GetComponent<MovesBonusObject> ();
				// Picks one of the triggers "fly1" to "fly6"; the integer Range excludes its upper
				// bound of 7.
				movesBonusScript.Anim.SetTrigger ("fly" + UnityEngine.Random.Range (1, 7));
				noItems++;
				// noItems counts effects in flight, so the hit that brings it to zero gets the
				// bonus for the remaining moves and passes true to open the dialog.
				movesBonusScript.targetHitEvent += delegate(SymbolController sController) {
					noItems--;
					if(noItems<=0){
						DataManager.Instance.CurrentScore += ((DataManager.Instance.MaxMoves- maxElements+1)*amountToAdd);
					}else{
						DataManager.Instance.CurrentScore += amountToAdd;
					}
					uiElements.scoreText.text = string.Empty + DataManager.Instance.CurrentScore;
					this.CheckEffectsForSymbol(sController, noItems <=0);
				};
				Vector3 startPosition = uiElements.remainingMovesText.transform.position;
				startPosition.z = endPosition.z;
				movesBonusScript.MoveToTarget (startPosition, endPosition, UnityEngine.Random.Range (1.0f, 4.0f), gameSymbols [targetRow] [targetCol]);
				
				
				// just get the last score and put it as our remaining
				if (i == maxElements - 1) {
					uiElements.remainingMovesText.text = "0";
				} else {
					uiElements.remainingMovesText.text = string.Empty + ((DataManager.Instance.MaxMoves) - (i + 1));
				}

				// About one launch in five is followed by a random pause of up to one second,
				// which staggers the effects.
				if (UnityEngine.Random.Range (0f, 1.0f) >= 0.8f) {
					yield return new WaitForSeconds (UnityEngine.Random.Range (0.0f, 1.0f));
				}
			}
		}
	}

	/// <summary>
	/// Packs the arguments into a list because the coroutine is started by name and takes a single
	/// argument.
	/// </summary>
	public void CheckEffectsForSymbol(SymbolController sController, bool showDialog){
		ArrayList args = new ArrayList ();
		args.Add (sController);
		args.Add (showDialog);
		StartCoroutine ("CheckResultForSymbol", args);
	}

	public void ShowGameDialogDelaid () {
		StartCoroutine ("ShowGameDialogDelaidCoroutine");
	}

	/// <summary>
	/// Waits two seconds so the last blast can finish before the level is completed and the dialog
	/// shown.
	/// </summary>
	private IEnumerator ShowGameDialogDelaidCoroutine () {
		yield return new WaitForSeconds (2);
		IABHandler.Instance.LogLevel (DataManager.Instance.CurrentLevel.Id + 1);
		//stars = 0 if the level is not successfully completed
		short stars = DataManager.Instance.CompleteLevel();
        
		ShowGameOverDialog ((stars >= 1), (stars < 1));
	}

	/// <summary>
	/// Draws one pattern cell every 0.2 seconds into parentObject, then lowers
	/// processedResultsElements to show the drawing is done.
	/// </summary>
	private IEnumerator EnableResultsDelaid(ArrayList args){
		GameObject parentObject = (GameObject)args [0];
		ArrayList result = (ArrayList)args [1];

		// Each Vector3 packs x = column, y = row, z = sprite index. The z value
		// GameLogic.RESULT_SYMBOL_SAME stands for the shared "same" sprite.
		foreach (Vector3 resultCoords in result) {
			int row = (int)resultCoords.y;
			int col = (int)resultCoords.x;
			int symbolIndex = (int)resultCoords.z;
			// Reparented without keeping world position, so localPosition below is relative to the
			// set's container.
			GameObject pooledSymbolResult = resultSymbolsPooler.GetPooledObject();
			pooledSymbolResult.transform.SetParent(parentObject.transform,false);
			if( symbolIndex == GameLogic.RESULT_SYMBOL_SAME ){
				pooledSymbolResult.GetComponent<Image>().sprite = resultSpriteSame;
			}else{
				pooledSymbolResult.GetComponent<Image>().sprite = resultSprites[symbolIndex];
			}
			pooledSymbolResult.name = row + ":" + col;
			// Column 1 and row 1 sit at the origin, and later cells step toward negative x and y:
			// with 30-unit cells, column 2 lands at x = -(30+1.68) = -31.68.
			pooledSymbolResult.transform.localPosition = new Vector3((float)(col-1)*-1*(resultTransform.rect.width+resultsPadding*4.2f),(float)(row-1)*-1*(resultTransform.rect.height+resultsPadding),parentObject.transform.position.z);
			pooledSymbolResult.SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}
		this.processedResultsElements--;
	}
    
	/// <summary>
	/// Centre of cell (row, col); for example (0,0) is startGameGridPosition itself. Ring cells use
	/// the same formula.
	/// </summary>
	private Vector3 GetSymbolPosition( int row, int col )
	{
		return new Vector3( this.startGameGridPosition.x + (col)*gameSymbolRender.bounds.size.x,
		                   this.startGameGridPosition.y + (row)*gameSymbolRender.bounds.size.y,
                          this.startGameObjectPosition.z );
	}
    
	/// <summary>
	/// Rotation is in degrees about z and is skipped when 0; a null sprite leaves the tile's
	/// current sprite.
	/// </summary>
	private void CreateBackgroundTile(int row, int col , float rotation = 0, Sprite sprite = null) {
            GameObject newSpriteGameObject = backgroundTilesPooler.GetPooledObject();
            newSpriteGameObject.transform.position = new Vector3(this.startGameGridPosition.x + (col)*gameSymbolRender.bounds.size.x,
                    this.startGameGridPosition.y + (row)*gameSymbolRender.bounds.size.y,
                   this.startGameObjectPosition.z);
	    if( sprite != null ){
		newSpriteGameObject.GetComponent<SpriteRenderer>().sprite = sprite;
	    }
	    if( rotation != 0 ){
		newSpriteGameObject.transform.Rotate(Vector3.forward, rotation);
	    } 
	    newSpriteGameObject.SetActive(true);     
    }
    
	/// <summary>
	/// spriteIndex -1 picks a random sprite; symbolExtras above 0 always adds the sprite's
	/// crushers, 0 adds them by chance and -1 never; isLocked 1 adds a lock.
	/// </summary>
	void CreateSymbol(int row, int col, int spriteIndex=-1,int symbolExtras =-1,int isLocked=-1, bool playExtraAnimation=false) {

		GameObject newSpriteGameObject = symbolsPooler.GetPooledObject();
		// CheckDoSwap only reacts to colliders with this tag.
		newSpriteGameObject.tag = "GameSymbol";
		newSpriteGameObject.transform.position = new Vector3(this.startGameGridPosition.x + (col)*gameSymbolRender.bounds.size.x,
		                this.startGameGridPosition.y + (row)*gameSymbolRender.bounds.size.y,
                        this.startGameObjectPosition.z);
		newSpriteGameObject.SetActive(true);
		SymbolController symbolController = newSpriteGameObject.GetComponent<SymbolController>();
		SpriteRenderer renderSprite = symbolController.Renderer;
        


		// Random sprites come from the first gameSpritesCount entries only.
		if( spriteIndex < 0 ){
			spriteIndex = UnityEngine.Random.Range(0, gameSpritesCount);
		}

		renderSprite.sprite = gameSprites[spriteIndex];
		symbolController.Renderer.enabled = true;
		// Extras state is reset before new flags are applied.
		symbolController.ClearExtrasData ();

		symbolController.SpriteIndex = spriteIndex;
		symbolController.Row = row;
		symbolController.Col = col;

		// The slot is overwritten without touching the object that was there; callers have already
		// moved or retired that object.
		gameSymbols [row][col] = symbolController;
		// A positive flag does not raise currentNumberOfExtras, because MapRandomElements or a
		// ring copy accounts for it; the random branch below counts its own extras.
		if (symbolExtras > 0) {
			this.AddExtrasFromFlag(symbolController, crusherExtrasFlags[spriteIndex], playExtraAnimation);
		} else if( symbolExtras == 0 && col>0&& row>0 && row <=noRows && col <= noCols && currentNumberOfExtras <DataManager.Instance.CurrentLevel.MaxNoCrushers && UnityEngine.Random.Range(0.0f, 1.0f) <= DataManager.Instance.CurrentLevel.CrusherExtraChance){
			this.AddExtrasFromFlag(symbolController, crusherExtrasFlags[spriteIndex],playExtraAnimation);
            currentNumberOfExtras++;
        }
        
		if (isLocked == 1) {
			this.AddLockFlag(row, col);
		}
	}

	/// <summary>
	/// Marks the symbol locked and puts a pooled lock overlay on its cell, playing the overlay's
	/// "enter" trigger.
	/// </summary>
	private void AddLockFlag(int row, int col){
		gameSymbols [row] [col].IsLocked = true;
		GameObject extraObj = freezLocksPooler.GetPooledObject ();

		// Keeping the overlay on the symbol lets swaps, shuffles and falls move it, and lets
		// clearing hide it.
		gameSymbols [row] [col].ExtrasLockObject = extraObj;
        
		extraObj.transform.position = GetSymbolPosition (row, col);
		extraObj.SetActive (true);
		Animator animator= extraObj.GetComponent<Animator> ();
		animator.SetTrigger ("enter");
	}
    
	/// <summary>
	/// Sets one bit per crusher index and adds an overlay for each index that has a sprite; the
	/// symbol keeps the index array itself.
	/// </summary>
	void AddExtrasFromFlag(SymbolController symbolController, int[] crusherExtraIndexes, bool playAnimation) {
		symbolController.CrusherIndexes = crusherExtraIndexes;
		for( int i=0; i < crusherExtraIndexes.Length ; i++ ){
			symbolController.SetBit (crusherExtraIndexes[i]);
			if (extrasSprites [crusherExtraIndexes [i]] != null) {

				GameObject extraObj = extrasSymbolsPooler.GetPooledObject ();
				extraObj.SetActive (true);
				// Parented to the symbol so the overlay follows every drag and fall.
				extraObj.transform.SetParent(symbolController.gameObject.transform);
				extraObj.transform.position = new Vector3(symbolController.gameObject.transform.position.x,symbolController.gameObject.transform.position.y, symbolController.gameObject.transform.position.z);
				((SpriteRenderer)extraObj.GetComponent<Renderer> ()).sprite = extrasSprites [crusherExtraIndexes [i]];
				// The rotation is looked up by crusher index, not by the symbol's sprite.
				extraObj.transform.rotation = Quaternion.AngleAxis (crusherExtrasRotations [crusherExtraIndexes [i]], Vector3.forward);
				if (symbolController.Extras == null) {
					symbolController.Extras = new ArrayList ();
				}

				// Animated only when the caller asks, as refills do, and when the sprite allows
				// it.
				if (playAnimation && crusherExtrasAnimations [symbolController.SpriteIndex]) {
					Animator anim = extraObj.GetComponent<Animator> ();
					anim.enabled = true;
					anim.SetTrigger ("enter");
				}

				symbolController.Extras.Add (extraObj);
			}
		}
	}

    
	// Update is called once per frame
	void Update () {
		// do not update while something is updating the board
		if (processedCols > 0){
			return;
		}

		// Only the Windows editor uses the mouse path; it still requires CanTap, while the game
		// over and stall checks happen inside Dragging.
		if (Application.platform == RuntimePlatform.WindowsEditor && this.uiElements.uiSpecialsEffects.CanTap()) {//check for editor build
			this.Dragging();
		} else if (Input.touchCount >= 1 && !this.stallMovement && this.uiElements.uiSpecialsEffects.CanTap () && !gameOver) {
			

			// Only the first touch is read.
			Touch myTouch = Input.GetTouch (0);
			
			scrollVelocity = 0.0f;
			Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint (new Vector3(myTouch.position.x, myTouch.position.y, 0));
			Vector2 touchPos = new Vector2 (mouseWorldPosition.x, mouseWorldPosition.y);
			Collider2D targetObject = Physics2D.OverlapPoint (touchPos);
			// While swap mode is on, CheckDoSwap takes every touch, so no row can be dragged.
			if( CheckDoSwap(myTouch.phase == TouchPhase.Ended || myTouch.phase == TouchPhase.Canceled,targetObject) ){
				return;
			}
			
			bool justClicked = false;
			// A symbol is grabbed only while nothing is selected and no axis has been chosen; lock
			// checks are made once, at grab time.
			if (targetObject != null && selectedCol < 1 && selectedRow < 1 && !horizontalScroll && !verticalScroll && this.FindClickedObject (targetObject.gameObject)) {
				hasLock (out this.colLocked, out this.rowLocked);
				justClicked = true;
			}
			// The rest runs only while a playable cell is grabbed.
			if (selectedRow >= 1 && selectedCol >= 1) {
				if (myTouch.phase == TouchPhase.Began || justClicked) {
					
					//initialize variables
					hasUpdatedObject = false;
					scrollVelocity = 0.0f;
					leftFingerPos = Vector2. zero;
					leftFingerMovedBy = Vector2. zero;
					slideMagnitudeX = 0.0f;
					slideMagnitudeY = 0.0f;
					
					// Starting from the current pointer position keeps the first Moved delta
					// small.
					leftFingerPos = mCamera.ScreenToWorldPoint (Input.mousePosition);
				} else if (myTouch.phase == TouchPhase.Moved) {
					
					Vector2 moved = mCamera.ScreenToWorldPoint (myTouch.position);
					leftFingerMovedBy = moved - leftFingerPos;
					leftFingerPos = moved;
					slideMagnitudeX = leftFingerMovedBy.x;
					slideMagnitudeY = leftFingerMovedBy.y;
					// The axis is fixed by the first movement over 0.1 world units and kept until
					// the drag ends: a delta of (0.3, 0.1) chooses horizontal.
					if (!this.horizontalScroll && !this.verticalScroll) {
						if (Mathf.Abs (slideMagnitudeY) > 0.1f || Mathf.Abs (slideMagnitudeX) > 0.1f)
						{
							//Determine the direction of movement
							if (Mathf.Abs (slideMagnitudeX) > Mathf.Abs (slideMagnitudeY)) {
								this.horizontalScroll = true;
							} else {
								this.verticalScroll = true;
							}
						}
					}
					
					// Dragging along a line that holds a lock switches to blocked movement for the
					// rest of this drag.
					if( (this.verticalScroll && this.colLocked) || (this.horizontalScroll && this.rowLocked)){
						this.blockMovement = true;
					}
					
					this.updateLevelObjects (slideMagnitudeX, slideMagnitudeY, this.blockMovement);
					
				} else if (myTouch.phase == TouchPhase.Stationary) {//stopped
					leftFingerPos = mCamera.ScreenToWorldPoint (myTouch.position);
					slideMagnitudeX = 0.0f;
					slideMagnitudeY = 0.0f;
					
				}else if(myTouch.phase == TouchPhase.Ended || myTouch.phase == TouchPhase.Canceled) {

					slideMagnitudeX = 0.0f;
					slideMagnitudeY = 0.0f;
					slideMagnitudeX = leftFingerMovedBy.x;
					slideMagnitudeY = leftFingerMovedBy.y;
					// Only a release delta of at least 0.2 counts as a flick; once the finger is
					// lifted, the next frame has no touch, so the last branch zeroes the velocity
					// and snaps.
					if (Mathf.Abs (slideMagnitudeX)>= 0.2f || Mathf.Abs (slideMagnitudeY) >= 0.2f)
					{
						if (verticalScroll) {
							this.scrollVelocity = slideMagnitudeY/myTouch.deltaTime;
							
						} else if (horizontalScroll) {
							this.scrollVelocity = slideMagnitudeX/myTouch.deltaTime;
						}
						
						// Clamped to ±100 and reduced to its sign in direction.
						scrollVelocity = Mathf.Clamp(scrollVelocity, -100.0f, 100.0f);
						this.direction = Mathf.Sign (scrollVelocity);
					}
					
					
					this.timeTouchPhaseEnded = Time.time;
				}
			}
		}else {
			// With no usable touch, or while stalled, any grabbed line is eased back onto the grid
			// each frame.
			this.scrollVelocity = 0.0f;
			this.SnapToCenter ();
		}
    }

	/// <summary>
	/// A row is locked if any playable cell in the selected row is locked, and the same for
	/// columns; the out parameters carry the field names but are passed in by the caller.
	/// </summary>
	void hasLock(out bool colLocked, out bool rowLocked){
		colLocked = false;
		rowLocked = false;
		for( short i=1; i <= this.noCols ; i++ ){
			if (gameSymbols [selectedRow][i].IsLocked) {
				rowLocked= true;
				break;
			}
		}
		for( short i=1; i <= this.noRows ; i++ ){
			if (gameSymbols [i][selectedCol].IsLocked) {
				colLocked= true;
				break;
			}
		}
	}

	/// <summary>
	/// Mouse version of the touch handling, with a 0.02 movement threshold for choosing the axis
	/// instead of 0.1.
	/// </summary>
	void Dragging(){
				
		// The release frame is still processed below, because the condition also accepts
		// GetMouseButtonUp.
		if (Input.GetMouseButtonDown (0)) {//down
			clickedOn = true;
		} else if (Input.GetMouseButtonUp (0)) {//up
			clickedOn = false;
		}
		
		
		// Check for draging the grid
		if ((clickedOn || Input.GetMouseButtonUp (0)) && !this.stallMovement && !this.gameOver) {
		
			// The pointer is hit-tested in world space against 2D colliders.
			Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint( new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
			Vector2 mousePos = new Vector2(mouseWorldPosition.x, mouseWorldPosition.y);
			Collider2D coll = Physics2D.OverlapPoint(mousePos);
			// Unlike the touch path, a miss falls through here even in swap mode.
			if( coll!=null && CheckDoSwap(Input.GetMouseButtonUp(0),coll) ){
				return;
			}


			
			bool justClicked = false;
			if (coll != null && selectedCol < 1 && selectedRow < 1 && !horizontalScroll && !verticalScroll && this.FindClickedObject (coll.gameObject)) {
				hasLock (out this.colLocked, out this.rowLocked);
				justClicked = true;
			}
			if (selectedRow >= 1 && selectedCol >= 1) {
				// A fresh press, or a grab on this frame, resets the drag deltas.
				if (Input.GetMouseButtonDown (0) || justClicked) {
					
					//initialize variables
					scrollVelocity = 0.0f;
					leftFingerPos = Vector2. zero;
					leftFingerMovedBy = Vector2. zero;
					slideMagnitudeX = 0.0f;
					slideMagnitudeY = 0.0f;
					
					leftFingerPos = mCamera.ScreenToWorldPoint (Input.mousePosition);
				} else if (!Input.GetMouseButtonUp (0)) {
					// Only frames with real mouse movement shift the line.
					if (Input.GetAxis ("Mouse Y") != 0 || Input.GetAxis ("Mouse X") != 0) {
						
						Vector2 moved = mCamera.ScreenToWorldPoint (new Vector2 (Input.mousePosition.x, Input.mousePosition.y));
						leftFingerMovedBy = moved - leftFingerPos;
						leftFingerPos = mCamera.ScreenToWorldPoint (new Vector2 (Input.mousePosition.x, Input.mousePosition.y));
						slideMagnitudeX = leftFingerMovedBy.x;
						slideMagnitudeY = leftFingerMovedBy.y;
						if (!horizontalScroll && !verticalScroll) {
							// The first movement over 0.02 world units fixes the axis by its
							// larger component.
							if (Mathf.Abs (slideMagnitudeY) > (0.02f) || Mathf.Abs (slideMagnitudeX) > (0.02f)) {
								//Determine the direction of movement
								if (Mathf.Abs (slideMagnitudeX) > Mathf.Abs (slideMagnitudeY)) {
									this.horizontalScroll = true;
								} else {
									this.verticalScroll = true;
								}
							}
						}
						
						// Blocked movement is kept until ClearResultBoard resets it; both branches
						// below hand the flag on to updateLevelObjects.
						if( (this.verticalScroll && this.colLocked) || (this.horizontalScroll && this.rowLocked)){
							this.blockMovement = true;
						}
						if (!this.blockMovement) {
							this.updateLevelObjects (slideMagnitudeX, slideMagnitudeY, false);
						}else{
							this.updateLevelObjects (slideMagnitudeX, slideMagnitudeY, true);
						}
						
					}
				}else if (Input.GetMouseButtonUp (0)) {
						slideMagnitudeX = 0.0f;
						slideMagnitudeY = 0.0f;
						slideMagnitudeX = leftFingerMovedBy.x;
						slideMagnitudeY = leftFingerMovedBy.y;
						// A release delta of at least 0.1 in either axis counts as a flick.
						if (Mathf.Abs (slideMagnitudeX)>= 0.1f || Mathf.Abs (slideMagnitudeY) >= 0.1f)
						{
							if (verticalScroll) {
								// Dividing by 0.01 and then multiplying by 0.01 leaves the delta
								// unchanged, so the velocity is the last frame's movement, e.g.
								// 0.3 stays 0.3; apart from the nonzero test, only its sign is
								// used afterwards.
								scrollVelocity = (slideMagnitudeY/0.01f) * 0.01f;
								
							} else if (horizontalScroll) {
								scrollVelocity = (slideMagnitudeX/0.01f)* 0.01f;
							}
							
							// Clamped to ±150 and reduced to its sign in direction.
							scrollVelocity = Mathf.Clamp(scrollVelocity, -150.0f, 150.0f);
							this.direction = Mathf.Sign (scrollVelocity);
						}
						
						
						this.timeTouchPhaseEnded = Time.time;
						
					}
				}
		} else if (Mathf.Abs (scrollVelocity) > 0.0001f) {
			// With the velocity clamped to ±150 the 5000 test always passes, so only
			// blockMovement, or a horizontal release delta of 50 cell widths or more without a
			// vertical one of 50 cell heights, drops the velocity; otherwise MoveByOne carries the
			// line one more cell.
			if(!this.blockMovement && ((Mathf.Abs(this.scrollVelocity)<5000 && !(Mathf.Abs(slideMagnitudeX*0.01f)>= this.gameSymbolRender.bounds.size.x/2)) || Mathf.Abs(slideMagnitudeY*0.01f) >= this.gameSymbolRender.bounds.size.y/2) ){
				this.MoveByOne(this.direction);
			}else{
				this.scrollVelocity=0;
			}
		}else{
			this.SnapToCenter();
		}
	}

	/// <summary>
	/// While swap mode is on it takes all input, returning true even when nothing is hit. Hovering
	/// moves the marker for the current pick; the first release stores the pick and the second
	/// swaps the two symbols.
	/// </summary>
	public bool CheckDoSwap(bool mouseUp, Collider2D collider){
		if( isSwapping ){
			if( collider != null ){
				SymbolController hitObject = null;
				// there is a hit on the symbol
				if (collider.gameObject.tag != null && collider.gameObject.tag == "GameSymbol") {
				
					hitObject = collider.gameObject.GetComponent<SymbolController>();
					// Only playable cells can be picked; ring copies are ignored.
					if( hitObject.Row >= 1 && hitObject.Row <= noRows && hitObject.Col >= 1 && hitObject.Col <= noCols ){
						// The click sound plays once, when a marker first appears, not on every
						// hover frame.
						if( prevClickedSwapObject == null ){
							if( !swapSymbolMarkers[0].activeInHierarchy ){
								this.swapSymbolMarkers[0].SetActive(true);
								AudioManager.Instance.PlayButtonClick();
							}
							this.swapSymbolMarkers[0].transform.position = collider.transform.position;
						}else{
							if( !swapSymbolMarkers[1].activeInHierarchy ){
								this.swapSymbolMarkers[1].SetActive(true);
								AudioManager.Instance.PlayButtonClick();
							}
							this.swapSymbolMarkers[1].transform.position = collider.transform.position;
						}
					}
				}

				// Resolves the released symbol into clickedObject and the selected cell.
				if( mouseUp ){		
					this.FindClickedObject (collider.gameObject);
				}
				
				if( mouseUp && prevClickedSwapObject == null && clickedObject != null){
					
					prevClickedSwapObject = clickedObject;
					
				}else if( mouseUp && prevClickedSwapObject != null && clickedObject != null){
					
					// Stalls input until both move coroutines finish and the result check runs.
					this.stallMovement = true;
					
					Vector3 position1 = prevClickedSwapObject.transform.position;
					Vector3 position2 = clickedObject.transform.position;

					int row1= prevClickedSwapObject.Row;
					int col1= prevClickedSwapObject.Col;

					int row2= clickedObject.Row;
					int col2= clickedObject.Col;

					// The array slots are swapped and Row and Col rewritten first, so the board
					// logic sees the new layout while the objects are still moving.
					SymbolController tempController = gameSymbols[row1][col1];
					gameSymbols[row1][col1] = gameSymbols[row2][col2];
					gameSymbols[row2][col2] = tempController;
					
					gameSymbols[row1][col1].Row= row1;
					gameSymbols[row1][col1].Col= col1;
					gameSymbols[row2][col2].Row= row2;
					gameSymbols[row2][col2].Col= col2;
					
					// Each lock overlay jumps straight to its symbol's destination cell, which is
					// the other symbol's current position, while the symbols glide there.
					if (gameSymbols [row2] [col2].IsLocked && gameSymbols [row2] [col2].ExtrasLockObject != null) {
						gameSymbols [row2] [col2].ExtrasLockObject.transform.position = gameSymbols [row1] [col1].transform.position;
					}
					if (gameSymbols [row1] [col1].IsLocked && gameSymbols [row1] [col1].ExtrasLockObject != null) {
						gameSymbols [row1] [col1].ExtrasLockObject.transform.position = gameSymbols [row2] [col2].transform.position;
					}
					
					
					// Two movers are counted; the one that finishes last calls CheckSides and
					// checks the board for results.
					processedShuffleElements++;
					this.StartCoroutine ("MoveFromTo",new ArrayList(){prevClickedSwapObject.gameObject,position2});

					
					processedShuffleElements++;
					this.StartCoroutine ("MoveFromTo",new ArrayList(){clickedObject.gameObject,position1});

					prevClickedSwapObject = null;
					AudioManager.Instance.PlaySpecialSwapSeq();
					clickedObject = null;
					selectedRow=-1;
					selectedCol=-1;
					// Leaving swap mode before the movers finish hands input back to the normal
					// drag flow.
					isSwapping = false;
					
					Animator anim = this.swapSymbolMarkers [0].GetComponent<Animator> ();
					anim.SetTrigger ("exit");
					Animator anim2 = this.swapSymbolMarkers [1].GetComponent<Animator> ();
					anim2.SetTrigger ("exit");
					this.uiElements.uiSpecialsEffects.EnableShuffleButton ();
				}
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Searches playable cells only, so grabbing a ring copy selects nothing; a hit sets
	/// clickedObject and the selected row and column.
	/// </summary>
	private bool FindClickedObject(GameObject gObject){
		for( short i=1 ; i <= noRows ; i++ ){
			for( short j=1 ; j <= noCols ; j++ ){
				if( gameSymbols[i][j].gameObject == gObject ){
					clickedObject = gameSymbols[i][j];
					selectedRow = i;
					selectedCol = j;
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Runs for every grab that ends on a playable cell outside swap mode, whether or not the line
	/// moved. A bomb is set off through CheckResult, and a cone is turned back into a plain symbol
	/// and shuffles the board.
	/// </summary>
	public bool CheckBombClicked(){
		if( this.clickedObject != null && this.clickedObject.Col>0 && this.clickedObject.Col <= noCols && this.clickedObject.Row>0 && this.clickedObject.Row <= noRows && !isSwapping){
			// If GameLogic builds no result for the bomb, the method returns false and
			// ClearResultBoard runs the normal board check instead.
			if( this.clickedObject.IsBomb ){
				GameLogic.ResultItem resultGroups = null;
				if( GameLogic.Instance.CreateResult(new SymbolController[]{this.clickedObject}, this.gameSymbols, out resultGroups) ){
					this.StartCoroutine("CheckResult",new ArrayList(){resultGroups});
					return true;
				}
			} else if( this.clickedObject.IsCone ){
				// Reverts the cone to its normal sprite before shuffling.
				this.clickedObject.IsCone = false;
				this.clickedObject.Renderer.sprite = this.gameSprites[this.clickedObject.SpriteIndex];
				// CheckRandomizeBoard refuses while stallMovement is set, so the flag has to be
				// cleared first.
				this.stallMovement = false;
				this.CheckRandomizeBoard();
				AudioManager.Instance.PlayCandyCane();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A nonzero dir aims the anchor one cell over in that direction and then sets direction to 0.
	/// Once updateLevelObjects shifts the line and clears isSnapping, the next call aims at the
	/// centre, so a flick moves the line exactly one cell.
	/// </summary>
	void MoveByOne(float dir){

		if (selectedRow >= 1 && selectedCol >= 1) {
			if (!this.isSnapping) {
				this.isSnapping = true;
				if (horizontalScroll) {

					// For rows the anchor is the column 1 symbol; for columns it is the row 1
					// symbol.
					this.snapStartPosition = gameSymbols [selectedRow] [1].gameObject.transform.position;
					if (dir < 0) {
						this.snapDirection = SnapDirection.LEFT;
						this.targetPosition = new Vector3 (startGameObjectPosition.x - gameSymbolRender.bounds.size.x, snapStartPosition.y, snapStartPosition.z);
						this.direction = 0;
					} else if (dir > 0) {
						this.snapDirection = SnapDirection.RIGHT;
						this.targetPosition = new Vector3 (startGameObjectPosition.x + gameSymbolRender.bounds.size.x, snapStartPosition.y, snapStartPosition.z);
						this.direction = 0;
					} else {
						// With no direction, the anchor returns to the centre from whichever side
						// it is on.
						this.targetPosition = this.startGameObjectPosition;
						if (gameSymbols [selectedRow] [1].gameObject.transform.position.x < startGameObjectPosition.x) {
							this.snapDirection = SnapDirection.RIGHT;
						} else {
							this.snapDirection = SnapDirection.LEFT;
						}
					}
				} else if (verticalScroll) {

					this.snapStartPosition = gameSymbols [1] [selectedCol].gameObject.transform.position;
					if (dir < 0) {
						this.snapDirection = SnapDirection.DOWN;
						this.targetPosition = new Vector3 (snapStartPosition.x, startGameObjectPosition.y - gameSymbolRender.bounds.size.y, startGameObjectPosition.z);
						this.direction = 0;
					} else if (dir > 0) {
						this.snapDirection = SnapDirection.UP;
						this.targetPosition = new Vector3 (snapStartPosition.x, startGameObjectPosition.y + gameSymbolRender.bounds.size.y, startGameObjectPosition.z);
						this.direction = 0;
					} else {
						this.targetPosition = this.startGameObjectPosition;
						if (gameSymbols [1] [selectedCol].gameObject.transform.position.y < startGameObjectPosition.y) {
							this.snapDirection = SnapDirection.UP;
						} else {
							this.snapDirection = SnapDirection.DOWN;
						}
					}
				}
			}

			SmoothShiftAnimation (shiftByOneSmoothing);
		}
		
	}




	/// <summary>
	/// An anchor more than half a cell off the centre is sent on to the next cell, otherwise back
	/// to the centre; the direction is chosen once per snap.
	/// </summary>
	void SnapToCenter(){
		if (selectedRow >= 1 && selectedCol >= 1) {
			if (!this.isSnapping) {
				this.isSnapping = true;
				if (horizontalScroll) {
					this.snapStartPosition = gameSymbols [selectedRow] [1].gameObject.transform.position;
				// A non-blocked line shifts as soon as it passes half a cell, so these outer
				// branches mostly apply to blocked lines.
				if (gameSymbols [selectedRow] [1].gameObject.transform.position.x < startGameObjectPosition.x - gameSymbolRender.bounds.size.x / 2.0f) {
						this.snapDirection = SnapDirection.LEFT;
						this.targetPosition = new Vector3 (startGameObjectPosition.x - gameSymbolRender.bounds.size.x, snapStartPosition.y , snapStartPosition.z);
				} else if (gameSymbols [selectedRow] [1].gameObject.transform.position.x > startGameObjectPosition.x + gameSymbolRender.bounds.size.x / 2.0f) {
						this.snapDirection = SnapDirection.RIGHT;
						this.targetPosition = new Vector3 (startGameObjectPosition.x + gameSymbolRender.bounds.size.x, snapStartPosition.y, snapStartPosition.z);
				} else {
						this.targetPosition = this.startGameObjectPosition;
						if (gameSymbols [selectedRow] [1].gameObject.transform.position.x < startGameObjectPosition.x) {
							this.snapDirection = SnapDirection.RIGHT;
						} else {
							this.snapDirection = SnapDirection.LEFT;
						}
					}
				} else if (verticalScroll) {
					this.snapStartPosition = gameSymbols [1] [selectedCol].gameObject.transform.position;
				if (gameSymbols [1] [selectedCol].gameObject.transform.position.y < startGameObjectPosition.y - gameSymbolRender.bounds.size.y / 2.0f) {
						this.snapDirection = SnapDirection.DOWN;
						this.targetPosition = new Vector3 (snapStartPosition.x, startGameObjectPosition.y - gameSymbolRender.bounds.size.y, startGameObjectPosition.z);
				} else if (gameSymbols [1] [selectedCol].gameObject.transform.position.y > startGameObjectPosition.y + gameSymbolRender.bounds.size.y / 2.0f) {
						this.snapDirection = SnapDirection.UP;
						this.targetPosition = new Vector3 (snapStartPosition.x, startGameObjectPosition.y + gameSymbolRender.bounds.size.y, startGameObjectPosition.z);
				} else {
						this.targetPosition = this.startGameObjectPosition;
						if (gameSymbols [1] [selectedCol].gameObject.transform.position.y < startGameObjectPosition.y) {
							this.snapDirection = SnapDirection.UP;
						} else {
							this.snapDirection = SnapDirection.DOWN;
						}
					}
				}
			}
			
			SmoothShiftAnimation (snapSmoothing);
			
		}
		
	}
	
	/// <summary>
	/// Lerps the virtual position toward the target and moves the real line by the difference,
	/// which may shift it; within 0.05 of the target the whole line, ring included, is put exactly
	/// on grid positions and ClearResultBoard ends the move.
	/// </summary>
	void SmoothShiftAnimation(float smoothing){

		if (verticalScroll || horizontalScroll) {

			// The lerp approaches the target without reaching it, which is why the checks below
			// allow 0.05 of slack.
			snapStartPosition = Vector3.Lerp (snapStartPosition, this.targetPosition, (Time.deltaTime) * smoothing);

			if (( snapDirection == SnapDirection.LEFT && this.gameSymbols [this.selectedRow] [1].gameObject.transform.position.x > (targetPosition.x + 0.05f)) 
				|| ( snapDirection == SnapDirection.RIGHT && this.gameSymbols [this.selectedRow] [1].gameObject.transform.position.x < (targetPosition.x - 0.05f))) {
				
					updateLevelObjects ((snapStartPosition-this.gameSymbols [this.selectedRow] [1].gameObject.transform.position).x, (snapStartPosition-this.gameSymbols [this.selectedRow] [1].gameObject.transform.position).y, false);
			}else if(snapDirection == SnapDirection.LEFT || snapDirection == SnapDirection.RIGHT){
				// Exact placement removes the drift left by per-frame deltas.
				for( short i=0; i <= noCols+1 ; i++ ){
					
					this.gameSymbols [this.selectedRow] [i].gameObject.transform.position= new Vector3(this.startGameGridPosition.x + (i)*gameSymbolRender.bounds.size.x, this.startGameGridPosition.y + this.selectedRow*gameSymbolRender.bounds.size.y, this.gameSymbols [this.selectedRow] [i].transform.position.z);
				}
				this.ClearResultBoard ();
			} else if ((snapDirection == SnapDirection.DOWN && this.gameSymbols [1] [selectedCol].gameObject.transform.position.y > (targetPosition.y + 0.05f)) 
				|| ( snapDirection == SnapDirection.UP && this.gameSymbols [1] [selectedCol].gameObject.transform.position.y < (targetPosition.y - 0.05f))) {
					updateLevelObjects ((snapStartPosition-this.gameSymbols [1] [selectedCol].gameObject.transform.position).x, (snapStartPosition-this.gameSymbols [1] [selectedCol].gameObject.transform.position).y, false);
			}else if(snapDirection == SnapDirection.DOWN || snapDirection == SnapDirection.UP){
				for( short j=0; j <= noRows+1 ; j++ ){
					
					this.gameSymbols [j] [selectedCol].gameObject.transform.position= new Vector3(this.startGameGridPosition.x + this.selectedCol*gameSymbolRender.bounds.size.x, this.startGameGridPosition.y + j*gameSymbolRender.bounds.size.y, this.gameSymbols [j] [selectedCol].transform.position.z);
				}
				this.ClearResultBoard();
			}
		}else if(clickedObject != null){
			// With no axis chosen, the grab was a tap, so it goes straight to the end-of-move
			// handling.
			this.ClearResultBoard();
		}
	}

	/// <summary>
	/// Ends a grab: spends a move if the symbol changed cells, resets all drag state, then picks
	/// the follow-up: the bonus goal check, leaving swap mode, a bomb or cone tap, or the normal
	/// result check.
	/// </summary>
	private void ClearResultBoard(){
		// Input stays stalled until the chosen follow-up clears the flag.
		stallMovement = true;
		if (clickedObject) {
			// Letting a line snap back to where it was, or just tapping, spends no move, because
			// the grabbed symbol still sits at the grabbed cell.
			if (clickedObject.Row != selectedRow || clickedObject.Col != selectedCol) {
				this.uiElements.uiSpecialsEffects.CheckHideSpecialsPanel ();
				// The first spent move also marks the game as started, which decides life handling
				// on pause and loss.
				this.uiElements.remainingMovesText.text = string.Empty + --DataManager.Instance.MaxMoves;
				this.gameStarted = true;
			}
		}
		
		this.scrollVelocity = 0;
		this.isSnapping = false;
		this.selectedRow = -1;
		this.selectedCol = -1;
		this.horizontalScroll = false;
		this.verticalScroll = false;
		this.colLocked = false;
		this.rowLocked = false;
		this.blockMovement = false;
		// Bonus levels never run matching; they only compare against the goal board.
		if( DataManager.Instance.CurrentLevel.IsSpecialBonus){
			this.CheckResultBonusLevel();
		}else if( this.isSwapping ){
			this.stallMovement = false;
		}else if( !this.CheckBombClicked() ){
			// Started by name with the empty list, which means there is no bomb result to merge.
			this.StartCoroutine("CheckResult", this.dummyEmptyArrayList);
		}
		
		this.clickedObject = null;
		
	}
	
	/// <summary>
	/// Any cell that differs from SpecialLevelEnd ends the check, with a loss once moves run out; a
	/// full match sets gameOver and turns the remaining moves into score.
	/// </summary>
	private void CheckResultBonusLevel(){
		this.uiElements.uiSpecialsEffects.CheckCurrentStars (true);
		stallMovement = false;
		for (short i = 1; i <= this.noRows; i++) {
			for (short j = 1; j <= this.noCols; j++) {
				// Goal boards are zero-based while playable cells start at 1.
				if (gameSymbols [i] [j].SpriteIndex != DataManager.Instance.CurrentLevel.SpecialLevelEnd [i - 1] [j - 1]) {
					if (DataManager.Instance.MaxMoves <= 0) {
						ShowGameOverDialog (false, false);
					}
					return;
				}
			}
		}

		gameOver = true;

		this.AddMovesScore ();

	}

	/// <summary>
	/// Clears matches breadth-first: each ResultItem lists the symbols it removes, and related
	/// items with their own lists are queued after it, which lets crusher chains play out in waves.
	/// Cleared symbols are hidden, scored and recorded per column for the refill.
	/// </summary>
	private IEnumerator CheckResult(ArrayList args){
		// Cleared objects stay active, only hidden, until the falls finish and
		// ClearDirtyBoardSymbols deactivates them.
		this.dirtyBoardSymbols.Clear();
		
		float pointsScoreOnlyPickup = 1.0f;
		float scoreCounter = 10.0f;
		bool delayEffects = true;
		removeCol.Clear ();
		GameLogic.ResultItem resultGroups= null;
		GameLogic.ResultItem bombResultGroups= null;
		if( args.Count > 0 ){
			bombResultGroups = (GameLogic.ResultItem)args[0];
		}
		// The single | makes CheckForResult run even with a bomb result, so resultGroups and
		// setIndexes are always refreshed.
		if ( bombResultGroups != null | GameLogic.Instance.CheckForResult (gameSymbols, out resultGroups, out setIndexes)) {
			
			Queue<GameLogic.ResultItem> nodesQueue = new Queue<GameLogic.ResultItem>();
			if(resultGroups!=null){
				nodesQueue.Enqueue(resultGroups);
			}
			
			// A bomb result adds set 0 so FindResult still generates refill sprites; only normal
			// matches play the sequence sound.
			if(bombResultGroups!=null){
				nodesQueue.Enqueue(bombResultGroups);
                setIndexes.Add(0);
			}else{
				
				AudioManager.Instance .PlaySeqRemoved();
			}
			// Each wave ends with a half second pause, which is skipped when a cleared symbol was
			// a bomb.
			do{
				delayEffects= true;
				GameLogic.ResultItem currentItem = nodesQueue.Dequeue();	
				ArrayList relatedItems = currentItem.relatedItems;
				// The root item only starts the chain; queued items that carry crushers show their
				// effect, with a 1.2 second bomb blast first for bomb crushers.
				if( currentItem.parentItem != null && currentItem.currentItem.HasCrusherExtras()){
					if(currentItem.currentItem.isBombCrusher()){
						GameObject bombEffectObj =Instantiate(bombEffectObject,currentItem.currentItem.transform.position,Quaternion.identity);
						bombEffectObj.SetActive(true);
						AudioManager.Instance.PlayBomb();
						yield return new WaitForSeconds(1.2f);
					}
					//check the crusher effects for first one
					this.CheckCrushEffects(currentItem);
				}
				
				// SortedList.Add throws on a duplicate key, so a symbol must appear only once
				// across the whole result tree.
				foreach( GameLogic.ResultItem resultController in relatedItems ){
					if(resultController.relatedItems != null && resultController.relatedItems.Count >0){
						nodesQueue.Enqueue(resultController);
						currentItem.currentChildrenCount++;
					}
					SymbolController symbolController = resultController.currentItem;
					if(symbolController.IsLocked){
						currentNumberOfLocks--;
						symbolController.ExtrasLockObject.SetActive(false);
					} else if( symbolController.IsBomb ){
						delayEffects = false;
					}
					if(symbolController.HasCrusherExtras()){
						currentNumberOfExtras--;
					}
					symbolController.Visited = false;
					// Each symbol scores the multiplier truncated to an integer: at 2.75 it earns
					// 2 points.
					scoreCounter = (int)(pointsScoreOnlyPickup*this.scoreMultiplier);
					this.ShowDestroyEffect(symbolController,symbolController.gameObject.transform);
					symbolController.Renderer.enabled = false;
					symbolController.ClearExtraObjects();
					
					// Kept active for now because the fall coroutines still read the array around
					// it.
					dirtyBoardSymbols.Add (symbolController.gameObject);
					DataManager.Instance.CurrentScore += scoreCounter;
					this.ScaleScoreLevel( scoreCounter );
					uiElements.scoreText.text = string.Empty + DataManager.Instance.CurrentScore;
					
					// Records the cleared row under its column for RowFallCoroutine.
					SortedList colRows = null;
					this.removeCol.TryGetValue( symbolController.Col, out colRows);
					if( colRows == null ){
						colRows = new SortedList();
						colRows.Add( symbolController.Row, symbolController.Row);
						this.removeCol.Add( symbolController.Col, colRows);
					}else{
						colRows.Add( symbolController.Row, symbolController.Row );
					}
				}
				if(delayEffects)
					yield return new WaitForSeconds(0.5f);
			}while(nodesQueue.Count >0);
			
			
			// Set before the falls start so Update stays blocked until every column is done.
			this.processedCols = (short)this.removeCol.Count;
			
			this.generatedResult.Clear ();
			
			Dictionary<string,int> items2Add = null;
			// A bomb-only clear passes false, so no sequence is used up and no pattern redrawn;
			// refill sprites are still generated.
			this.FindResult (this.gameSymbols, out items2Add, !(resultGroups == null && bombResultGroups != null));
			// One fall coroutine per column with cleared cells; the last to finish runs
			// CheckSides, CheckAddLock and the dirty cleanup.
			foreach( int key in this.removeCol.Keys ){
				StartCoroutine( "RowFallCoroutine", key );
			}
			this.cheerText.ShowText(this.topScoreMultiplier);
			this.topScoreMultiplier = 1;
			this.uiElements.uiSpecialsEffects.CheckCurrentStars (false);
		}else{
			stallMovement = false;
		}
		// Runs as soon as the falls have been started, not when they end; the loss applies only
		// while sequences remain.
		if( DataManager.Instance.MaxMoves <= 0 && DataManager.Instance.NoSequences>=0 ){
			//meaning that this is the Game Over
			ShowGameOverDialog(false,false);
		}
		
	}

	/// <summary>
	/// Blast from one symbol, used by the leftover-move effects. There is no refill, and cleared
	/// symbols are deactivated at the end, with those of other blasts still running, as the list
	/// is shared. args[1] requests the end dialog afterward.
	/// </summary>
	private IEnumerator CheckResultForSymbol(ArrayList args){
		float pointsScoreOnlyPickup = 1.0f;
		float scoreCounter = 10.0f;
		bool delayEffects = true;
		GameLogic.ResultItem bombResultGroups= null;
		SymbolController startSymbolController = (SymbolController)args [0];
		bool showGameOver = (bool)args [1]; 

		// A symbol already removed by an earlier finished blast does nothing, though the dialog
		// can still be requested.
		if (startSymbolController.gameObject.activeInHierarchy) {
			GameLogic.Instance.CreateResult (new SymbolController[]{ startSymbolController }, this.gameSymbols, out bombResultGroups);
			
			if (bombResultGroups != null) {
				
				
				Queue<GameLogic.ResultItem> nodesQueue = new Queue<GameLogic.ResultItem> ();

				nodesQueue.Enqueue (bombResultGroups);
				
				do {
					delayEffects = true;
					GameLogic.ResultItem currentItem = nodesQueue.Dequeue ();	
					ArrayList relatedItems = currentItem.relatedItems;
					if (currentItem.parentItem != null && currentItem.currentItem.HasCrusherExtras ()) {
						if (currentItem.currentItem.isBombCrusher ()) {
							GameObject bombEffectObj = Instantiate (bombEffectObject, currentItem.currentItem.transform.position, Quaternion.identity);
							bombEffectObj.SetActive (true);
							yield return new WaitForSeconds (1.2f);
						}
						//check the crusher effects for first one
						this.CheckCrushEffects (currentItem);
					}
					
					foreach (GameLogic.ResultItem resultController in relatedItems) {
						if (resultController.relatedItems != null && resultController.relatedItems.Count > 0) {
							nodesQueue.Enqueue (resultController);
							currentItem.currentChildrenCount++;
						}
						SymbolController symbolController = resultController.currentItem;

						// Skips symbols another finished blast has already deactivated, so they
						// are not scored twice.
						if(!symbolController.gameObject.activeInHierarchy){
							continue;
						}
						if (symbolController.IsLocked) {
							currentNumberOfLocks--;
							symbolController.ExtrasLockObject.SetActive (false);
						} else if (symbolController.IsBomb) {
							delayEffects = false;
						}
						if (symbolController.HasCrusherExtras ()) {
							currentNumberOfExtras--;
						}
						symbolController.Visited = false;
						scoreCounter = (int)(pointsScoreOnlyPickup * this.scoreMultiplier);
						this.ShowDestroyEffect (symbolController, symbolController.gameObject.transform);
						symbolController.Renderer.enabled = false;
						symbolController.ClearExtraObjects ();
						
						dirtyBoardSymbols.Add (symbolController.gameObject);
						DataManager.Instance.CurrentScore += scoreCounter;
						this.ScaleScoreLevel (scoreCounter);
						uiElements.scoreText.text = string.Empty + DataManager.Instance.CurrentScore;

					}
					if (delayEffects)
						yield return new WaitForSeconds (0.5f);
				} while(nodesQueue.Count > 0);
				
				this.cheerText.ShowText (this.topScoreMultiplier);
				this.topScoreMultiplier = 1;
				this.uiElements.uiSpecialsEffects.CheckCurrentStars (DataManager.Instance.CurrentLevel.IsSpecialBonus);
				// Deactivates every object in the shared list, including those from blasts still
				// running, and empties it.
				this.ClearDirtyBoardSymbols();
				this.dirtyBoardSymbols.Clear();
			}
		}
		
		// Only the effect passed true opens the end dialog, after a two second delay.
		if (showGameOver) {
			this.ShowGameDialogDelaid();
		}
		
	}

	/// <summary>
	/// Restarts the bar coroutine so only one copy runs; the argument is not used.
	/// </summary>
	public void ScaleScoreLevel (float scoreCounter)
	{
		StopCoroutine ("ScaleScoreLevelCoroutine");
		StartCoroutine ("ScaleScoreLevelCoroutine");
	}
    
	private IEnumerator ScaleScoreLevelCoroutine ()
	{
		float maxScale = 1.0f;
		// Every cleared symbol raises the multiplier by 0.25, up to 10.
		scoreMultiplier = Mathf.Clamp (scoreMultiplier + 0.25f, 1.0f, 10.0f);
		if (scoreMultiplier > topScoreMultiplier) {
			topScoreMultiplier = scoreMultiplier;
		}
		// Maps the multiplier onto the bar: 1 gives 0, 10 gives 1, and 1.25 gives 1 - 8.75/9 ≈
		// 0.028.
		float targetScale = maxScale - maxScale * (10 - scoreMultiplier) / 9;
		float startTime = Time.time;
		float startScale = uiElements.scoreLevelMaterial.GetFloat ("shaderProgress");
		float currentScale = startScale;
		// Rises to the target in about 0.1 seconds, since the lerp factor is 10 times the elapsed
		// time.
		if (startScale < targetScale) {
			while (currentScale < targetScale) {
				float newScale = Mathf.Lerp (startScale, targetScale, 10.0f * (Time.time - startTime));
				uiElements.scoreLevelMaterial.SetFloat ("shaderProgress", Mathf.Clamp01 (newScale));
				currentScale = newScale;
				yield return null;
			}
		}
		startTime = Time.time;
		currentScale = uiElements.scoreLevelMaterial.GetFloat ("shaderProgress");
		// Decays to 0 over about 16.7 seconds (1/0.06) and recomputes the multiplier from the bar,
		// which makes 0 mean 1. Lerp stops at 0, so the loop keeps holding the multiplier at 1
		// until the next ScaleScoreLevel call stops it.
		while (currentScale >= 0) {

			float newScale = Mathf.Lerp (targetScale, 0, 0.06f * (Time.time - startTime));
			scoreMultiplier = 10.0f - 9 * (maxScale - newScale) / maxScale;
			uiElements.scoreLevelMaterial.SetFloat ("shaderProgress", Mathf.Clamp01 (newScale));
			currentScale = newScale;
			yield return null;
		}
	}
    
	/// <summary>
	/// The destroy effect is pooled per sprite index and placed where the symbol was.
	/// </summary>
	public void ShowDestroyEffect( SymbolController symbolController , Transform trans ){
		GameObject gameObj = destroidSymbolsPooler [symbolController.SpriteIndex].GetPooledObject ();
		gameObj.transform.position = trans.position;
		gameObj.SetActive (true);
	}
	/// <summary>
	/// Plays a sound and draws arc lines for each crusher type the symbol has; a symbol can have
	/// more than one.
	/// </summary>
	public void CheckCrushEffects(GameLogic.ResultItem currentItem){
		// Sprite indexes 5 and 6 use one sound and every other sprite the other.
		if (currentItem.currentItem.SpriteIndex == 5 || currentItem.currentItem.SpriteIndex == 6) {
			AudioManager.Instance.PlayCrusherEffectElec ();
		} else {
			AudioManager.Instance.PlayCrusherEffectLaser ();
		}
		// Column and row crushers draw one line across the playable cells of their column or row.
		if(currentItem.currentItem.isColCrusher()){
			Vector3[] positions = new Vector3[2];
			positions[0] = this.GetSymbolPosition(1,currentItem.currentItem.Col);
			positions[1] = this.GetSymbolPosition(noRows,currentItem.currentItem.Col);
			
			this.CreateCrushEffects(positions,currentItem);
		}
		if(currentItem.currentItem.isRowCrusher()){
			Vector3[] positions = new Vector3[2];
			positions[0] = this.GetSymbolPosition(currentItem.currentItem.Row,1);
			positions[1] = this.GetSymbolPosition(currentItem.currentItem.Row,noCols);
			
			this.CreateCrushEffects(positions,currentItem);
		}
		// Walks up-right and down-left until it leaves the grid to find the diagonal's ends: on
		// 3×3, a symbol at (2,1) gives a line from (2,1) to (3,2).
		if( currentItem.currentItem.isFirstDiagCrusher() ){
			int minX=1,minY=1,maxX=1,maxY=1;
			int i,j;
			i= currentItem.currentItem.Row+1;j=currentItem.currentItem.Col+1;
			for( ; i <= noRows && j <= noCols; i++,j++ ){}
			maxY=i-1;maxX=j-1;
			i= currentItem.currentItem.Row-1;j=currentItem.currentItem.Col-1;
			for( ; i >=1 && j >= 1; i--,j-- ){}
			minY=i+1;minX=j+1;
			
			
			Vector3[] positions = new Vector3[2];
			positions[0] = this.GetSymbolPosition(minY,minX);
			positions[1] = this.GetSymbolPosition(maxY,maxX);
			
			this.CreateCrushEffects(positions,currentItem);
			
		}
		// The same walk along the other diagonal: on 3×3, a symbol at (2,1) gives a line from
		// (1,2) to (2,1).
		if( currentItem.currentItem.isSecondDiagCrusher() ){
			int minX=1,minY=1,maxX=1,maxY=1;
			int i,j;
			i= currentItem.currentItem.Row+1;j=currentItem.currentItem.Col-1;
			for( ; i <= noRows && j >= 1; i++,j-- ){}
			minY=i-1;minX=j+1;
			i= currentItem.currentItem.Row-1;j=currentItem.currentItem.Col+1;
			for( ; i >=1 && j <= noCols; i--,j++ ){}
			maxX=j-1;maxY=i+1;
			
			Vector3[] positions = new Vector3[2];
			positions[0] = this.GetSymbolPosition(maxY,maxX);
			positions[1] = this.GetSymbolPosition(minY,minX);
			
			this.CreateCrushEffects(positions,currentItem);
		}
		
		// Same, range and random-position crushers draw one arc from the crusher to each symbol it
		// clears.
		if( currentItem.currentItem.isSameCrusher() ){
			
			foreach( GameLogic.ResultItem resultItem in currentItem.relatedItems ){
				
				Vector3[] positions = new Vector3[2];
				positions[0] = this.GetSymbolPosition(currentItem.currentItem.Row,currentItem.currentItem.Col);
				positions[1] = this.GetSymbolPosition(resultItem.currentItem.Row,resultItem.currentItem.Col);
				
				this.CreateCrushEffects(positions,currentItem);
				
			}
		}
		
		if( currentItem.currentItem.isRangeCrusher() ){
			
			foreach( GameLogic.ResultItem resultItem in currentItem.relatedItems ){
				
				Vector3[] positions = new Vector3[2];
				positions[0] = this.GetSymbolPosition(currentItem.currentItem.Row,currentItem.currentItem.Col);
				positions[1] = this.GetSymbolPosition(resultItem.currentItem.Row,resultItem.currentItem.Col);
				
				this.CreateCrushEffects(positions,currentItem);
			}
		}

		if( currentItem.currentItem.isRandomPosCrusher() ){
			
			foreach( GameLogic.ResultItem resultItem in currentItem.relatedItems ){
				
				Vector3[] positions = new Vector3[2];
				positions[0] = this.GetSymbolPosition(currentItem.currentItem.Row,currentItem.currentItem.Col);
				positions[1] = this.GetSymbolPosition(resultItem.currentItem.Row,resultItem.currentItem.Col);
				
				this.CreateCrushEffects(positions,currentItem);
				
			}
		}
	}

	public void CreateCrushEffects(Vector3[] positions, GameLogic.ResultItem currentItem){

		// The arc pooler is picked by the crusher symbol's sprite index, so arcLineObject needs
		// one entry per sprite.
		GameObject gameObj = crusherEffectsLinesPooler[currentItem.currentItem.SpriteIndex].addObject();


		ArcReactor_Arc arcComp = gameObj.GetComponent<ArcReactor_Arc>();
		arcComp.camera= this.mCamera;
		arcComp.shapePoints = positions;
		gameObj.SetActive (true);
        
	}
    
	private IEnumerator DisableObjectDelayed(GameObject gameObj){
		yield return new WaitForSeconds (1);
		gameObj.SetActive (false);
	}
    
	/// <summary>
	/// Refills one column: for each cleared row, lowest first, the symbols above drop one cell and
	/// a new symbol enters the top from the ring slot, with speed building up; the last column to
	/// finish runs the end-of-turn checks.
	/// </summary>
	private IEnumerator RowFallCoroutine(int key)
	{
		// The speed is local and never reset between cleared rows, so later drops in the same
		// column fall faster.
		float fallSpeed = this.fallSpeed;
		float fallAccell = 0.2f;
		SortedList rowList = this.removeCol[key];
		if( rowList.Count > 0 ){
			int startIndex = (int)rowList.GetByIndex(0);
			int firstStartIndex = startIndex;
			// When the lowest cleared row is the top row, it is the only one in the list, because
			// keys are unique and sorted.
			bool isLast = startIndex == noRows;
			float startTime = Time.time; //Store the current time
			if(isLast){
				while (rowList.Count > 0) {
					if (this.generatedResult.Count > 0) {
						int spriteindex = (int)this.generatedResult [0];
						this.generatedResult.Remove (spriteindex);
						// Taking element 0 and then removing that value drops the first matching
						// entry, which is element 0 itself.
						CreateSymbol (this.noRows, key, spriteindex, 0, -1, true);
					} else {
						CreateSymbol (this.noRows, key, -1, 0, -1, true);
					}
					
					//we want to stop at the next barrier which is the current object (startIndex)
					float lastYBarrier = this.gameSymbols [startIndex] [key].transform.position.y;
					// The new top symbol starts at the ring slot above and drops into the cell it
					// was created at.
					this.gameSymbols [this.noRows] [key].transform.position = this.gameSymbols [noRows+1] [key].transform.position;
					
					// Moves every symbol from startIndex up, lock overlays included; the last step
					// is cut short so it lands exactly on the barrier.
					while (this.gameSymbols [startIndex] [key].transform.position.y > lastYBarrier) {
						//distance covered = speed times time elapsed
						float slideVelocity = fallSpeed * Time.deltaTime;
						float animTime = 1+Time.time - startTime;
						// Acceleration grows with the square of the time since the coroutine
						// began.
						fallSpeed -= (fallAccell * animTime * animTime);
						if (this.gameSymbols [startIndex] [key].transform.position.y + slideVelocity < lastYBarrier) {
							slideVelocity = lastYBarrier - this.gameSymbols [startIndex] [key].transform.position.y;
						}
						for (short i = (short)startIndex; i <= noRows; i++) {
							GameObject gameObj = this.gameSymbols [i] [key].gameObject;
							Vector3 pos = gameObj.transform.position;
							pos.y += slideVelocity;
							gameObj.transform.position = pos;
							if (this.gameSymbols [i] [key].ExtrasLockObject != null) {
								this.gameSymbols [i] [key].ExtrasLockObject.transform.position = pos;
							}
						}
						yield return null;
					}
					// After a drop everything above moved down a row, so the remaining row numbers
					// go down by one: clearing rows 1 and 3 handles 1, then what was 3 as 2.
					rowList.RemoveAt (0);
					if (rowList.Count > 0) {
						for (int i = 0; i < rowList.Count; i++) {
							rowList.SetByIndex (i, (int)rowList.GetByIndex (i) - 1);
						}
						startIndex = (int)rowList.GetByIndex (0);
					}
				}

			}else{
				while (rowList.Count > 0) {
					//move the sprites to up
					for (int i = startIndex; i < noRows; i++) {
						// Drops the cleared symbol from the array; its object stays in the dirty
						// list until cleanup.
						gameSymbols [i] [key] = gameSymbols [i + 1] [key];
						gameSymbols [i] [key].Row = i;
					}
					
					if (this.generatedResult.Count > 0) {
						int spriteindex = (int)this.generatedResult [0];
						this.generatedResult.Remove (spriteindex);
						CreateSymbol (this.noRows, key, spriteindex, 0, -1, true);
					} else {
						CreateSymbol (this.noRows, key, -1, 0, -1, true);
					}
					
					
					// The new symbol starts in the ring slot above the top row.
					this.gameSymbols [this.noRows] [key].transform.position = this.gameSymbols [noRows+1] [key].transform.position;
					
					// The symbol now at startIndex is still one cell up, so the barrier is the old
					// position of row startIndex+1 and every symbol above drops exactly one cell.
					float lastYBarrier = this.gameSymbols [startIndex] [key].transform.position.y;
					while (this.gameSymbols [startIndex + 1] [key].transform.position.y > lastYBarrier) {
						
						float slideVelocity = fallSpeed * Time.deltaTime;
						float animTime = 1+Time.time - startTime;
						fallSpeed -= (fallAccell * animTime * animTime);
						if (this.gameSymbols [startIndex + 1] [key].transform.position.y + slideVelocity < lastYBarrier) {
							slideVelocity = lastYBarrier - this.gameSymbols [startIndex+1] [key].transform.position.y;
						}
						for (short i = (short)startIndex; i <= noRows; i++) {
							GameObject gameObj = this.gameSymbols [ i ][ key ].gameObject;
							Vector3 pos = gameObj.transform.position;
							pos.y += slideVelocity;
							gameObj.transform.position = pos;
							if( this.gameSymbols [i][key].ExtrasLockObject != null ){
								this.gameSymbols [i][key].ExtrasLockObject.transform.position = pos;
							}
						}
						yield return null;
					}
					rowList.RemoveAt( 0 );
					if( rowList.Count > 0 ){
						for( int i=0; i < rowList.Count ; i++ ){
							rowList.SetByIndex( i, (int)rowList.GetByIndex(i) - 1 );
						}
						startIndex = (int)rowList.GetByIndex(0);
					}
				}
			}
			
			// Lowered before the animations so the last column to finish sees zero.
			this.processedCols--;
			
			// Only cells from the lowest cleared row up have changed, so only they play their
			// extras and hit animations.
			for(int i=firstStartIndex ; i <= noRows; i++ ){
				CheckShowExtrasAnimation(gameSymbols [i] [key]);
				gameSymbols [i] [key] .PlayHitAnim();
			}
			
			AudioManager.Instance.PlayItemsAdded();
			
			// The last column to finish resyncs the ring, may add locks and deactivates the
			// cleared objects.
			if( this.processedCols <= 0 ){
				// check mirror updates
				this.CheckSides();
				// we are done - so we can check for new locks
				this.CheckAddLock();
				this.ClearDirtyBoardSymbols();
				// A finished game turns leftover moves into score, as does running out of
				// sequences.
				if( this.gameOver ){
					if( DataManager.Instance.MaxMoves > 0 || DataManager.Instance.NoSequences<0 ){
						//meaning that this is the Game Over
						this.AddMovesScore();
					}
				}

			}
		}
		// Each finishing column clears the stall; Update still waits for processedCols to reach
		// zero.
		stallMovement = false;
	}

	/// <summary>
	/// Only deactivates; callers empty the list themselves.
	/// </summary>
	public void ClearDirtyBoardSymbols(){
		foreach (GameObject gObject in dirtyBoardSymbols) {
			gObject.SetActive (false);
		}
	}

	/// <summary>
	/// Replays the "enter" trigger on a symbol's crusher overlays when its sprite allows it.
	/// </summary>
	public void CheckShowExtrasAnimation(SymbolController symbolController){
		if (symbolController.HasCrusherExtras () && symbolController.Extras != null) {
			for (int i = 0; i < symbolController.Extras.Count; i++) {
				GameObject lObject = (symbolController.Extras [i] as GameObject);
				if (crusherExtrasAnimations [symbolController.SpriteIndex]) {
					Animator anim = lObject.GetComponent<Animator> ();
					anim.enabled = true;
					anim.SetTrigger ("enter");
				}
			}
		}
	}

	// check the symbol sides and set the correct object to it according to border objects
	public void CheckSides() {
		// Each ring cell copies the opposite playable edge along with its lock and extras
		// overlays, and gets its own Row and Col back.
		for (short i = 1; i <= this.noCols ; i++) {
			// check the top outer side
			this.gameSymbols [0][i].CopyFrom(this.gameSymbols [this.noRows][i],this.freezLocksPooler,this.extrasSymbolsPooler, this);
			this.gameSymbols [0][i].Row=0;
			this.gameSymbols [0][i].Col=i;
			// check the bottom outer side
			this.gameSymbols [this.noRows+1][i].CopyFrom(this.gameSymbols [1][i],this.freezLocksPooler,this.extrasSymbolsPooler, this);
			this.gameSymbols [this.noRows+1][i].Row=this.noRows+1;
			this.gameSymbols [this.noRows+1][i].Col=i;
		}
		for (short i = 1; i <= this.noRows ; i++) {
			// check the right outer side
			this.gameSymbols [i][noCols+1].CopyFrom(this.gameSymbols [i][1],this.freezLocksPooler,this.extrasSymbolsPooler, this);
			this.gameSymbols [i][noCols+1].Row=i;
			this.gameSymbols [i][noCols+1].Col=this.noCols+1;
			// check the left outer side
			this.gameSymbols [i][0].CopyFrom(this.gameSymbols [i][this.noCols],this.freezLocksPooler,this.extrasSymbolsPooler, this);
			this.gameSymbols [i][0].Row=i;
			this.gameSymbols [i][0].Col=0;
		}
	}

	/// <summary>
	/// Glides a swapped symbol to its new cell; the lerp factor grows with time and reaches 1 after
	/// 2 seconds, so the move always ends. The last mover to finish resyncs the ring and checks the
	/// board.
	/// </summary>
	private IEnumerator MoveFromTo(ArrayList args){
		GameObject fromObject = (GameObject)args[0];
		Vector3 endPos = (Vector3)args[1];
		Vector3 startPos = fromObject.transform.position;
		float startTime = Time.time; //Store the current time
		// This position is overwritten in the loop before the first frame is drawn.
		fromObject.transform.position = endPos;
		while (Vector3.Distance (startPos, endPos) > 0.05f) {
			startPos = Vector3.Lerp (startPos,endPos, (Time.time - startTime) * 0.5f);
			fromObject.transform.position = startPos;
			yield return null;
		}
		fromObject.transform.position = endPos;

		// Only the last finishing mover runs the follow-up, so the result check runs once per
		// swap.
		if (--this.processedShuffleElements <= 0) {
			this.CheckSides();
			if( DataManager.Instance.CurrentLevel.IsSpecialBonus){
				this.CheckResultBonusLevel();
			}else {
				this.StartCoroutine("CheckResult", this.dummyEmptyArrayList);	
			}
		}
	}

	/// <summary>
	/// Enters swap mode with no first pick; refused while the board is busy.
	/// </summary>
	public bool CheckShuffleBoard () {
		if (this.stallMovement) {
			return false;
		} else {
			this.prevClickedSwapObject=null;
			this.isSwapping=true;
			return true;
		}
	}


	/// <summary>
	/// Replaces the first active set's pattern with one built from the current board, uses up a
	/// sequence and scores 10 points per pattern cell: a 4-cell pattern adds 40.
	/// </summary>
	public bool CheckSkipSequence () {
		// Refused while a pattern is still being drawn.
		if (this.processedResultsElements > 0) {
			return false;
		}
		if (this.stallMovement) {
			return false;
		} else {
			ArrayList setPattern = null;
			ArrayList boardItemsList;
			Dictionary<int,int> boardItemsList2Index;
			// The pattern is built from the symbols now on the board.
			GameLogic.Instance.GetCurrentItemsDictionary (this.gameSymbols, out boardItemsList2Index, out boardItemsList);
			int firstIndex = GameLogic.Instance.getFirstKey ();
			this.uiElements.uiSpecialsEffects.PlayEatAnimation (resultsCenterGameObj [firstIndex].transform);
			GameLogic.Instance.FindResultType (out setPattern, firstIndex, boardItemsList, boardItemsList2Index);
			ArrayList extraArgs = new ArrayList ();
			extraArgs.Add (resultsCenterGameObj [firstIndex]);
			extraArgs.Add (setPattern);
			
			foreach (Transform child in resultsCenterGameObj[firstIndex].transform) {
				if (child.gameObject.activeInHierarchy) {
					child.gameObject.SetActive (false);
				}
			}
			this.MarkSequence ();
			if (this.gameOver) {
				this.AddMovesScore ();
			}
			// Same retirement rule as in FindResult, applied after MarkSequence has used up the
			// sequence.
			int setsCount = GameLogic.Instance.getResultSetsCount () - DataManager.Instance.NoSequences - 1;
			if (setsCount > 0) {
				Animator anim = resultsCenterGameObj [firstIndex].transform.parent.gameObject.GetComponent<Animator> ();
				if (anim != null) {
					anim.enabled = true;
					anim.SetTrigger ("exit");
				}
				GameLogic.Instance.removeFromSets (firstIndex);
			}
			// Raised before the drawing starts so a second skip is refused until it ends.
			this.processedResultsElements++;//meaning that the object sholudn't be added in future
			
			DataManager.Instance.CurrentScore += (setPattern.Count * 10);
			this.uiElements.scoreText.text = string.Empty + DataManager.Instance.CurrentScore;
			this.uiElements.uiSpecialsEffects.CheckCurrentStars (false);
			// Stops any drawing still running so this pattern starts cleanly.
			StopCoroutine ("EnableResultsDelaid");
			StartCoroutine ("EnableResultsDelaid", extraArgs);
			return true;
		}
	}

	/// <summary>
	/// Adds 5 to both the remaining and the added moves; refused while the board is busy.
	/// </summary>
	public bool CheckAddMoves () {
		if (this.stallMovement) {
			return false;
		}else{
			this.uiElements.uiSpecialsEffects.PlayMovesAddAnimation ();
			DataManager.Instance.MaxMoves+=5;
			DataManager.Instance.AddedMoves+=5;
			this.uiElements.remainingMovesText.text = string.Empty + DataManager.Instance.MaxMoves;

			return true;
		}
	}

	/// <summary>
	/// Picks a random playable symbol that is not already a joker, bomb or cone; the flag is set at
	/// once and the sprite changes one second later in AddBonusAnimation. Returns false when no
	/// such symbol exists.
	/// </summary>
	public bool CheckAddJoker () {
		if (this.stallMovement) {
			return false;
		}else{
			
			ArrayList boardItmes = new ArrayList();
			for (short i = 1; i <= this.noRows; i++) {
				for (short j = 1; j <= this.noCols; j++) {
					if( gameSymbols[i][j].IsJoker || gameSymbols[i][j].IsBomb || gameSymbols[i][j].IsCone){
						continue;
					}
					boardItmes.Add(gameSymbols[i][j]);
				}
			}
			if( boardItmes.Count > 0 ){
				this.stallMovement = true;
				int index = UnityEngine.Random.Range(0, boardItmes.Count);
                
				SymbolController symbolController = (SymbolController)boardItmes[index];
				this.StartCoroutine("AddBonusAnimation", new ArrayList(){symbolController.Renderer, this.jokerSprite});
				symbolController.IsJoker =true;
				
				return true;
				
			}

			return false;
		}
	}

	/// <summary>
	/// Same choice as for the joker; the bomb also gets its crusher bit, so result logic treats it
	/// as a crusher.
	/// </summary>
	public bool CheckAddBomb () {
		if (this.stallMovement) {
			return false;
		}else{
			ArrayList boardItmes = new ArrayList();
			for (short i = 1; i <= this.noRows; i++) {
				for (short j = 1; j <= this.noCols; j++) {
					if( gameSymbols[i][j].IsJoker || gameSymbols[i][j].IsBomb  || gameSymbols[i][j].IsCone){
						continue;
					}
					boardItmes.Add(gameSymbols[i][j]);
				}
			}
			if( boardItmes.Count > 0 ){
				this.stallMovement = true;
				int index = UnityEngine.Random.Range(0, boardItmes.Count);
                
				SymbolController symbolController = (SymbolController)boardItmes[index];
				this.StartCoroutine("AddBonusAnimation", new ArrayList(){symbolController.Renderer, this.bombSprite});
				symbolController.IsBomb =true;
				symbolController.SetBit(SymbolController.BOMB_CRUSHER_INDEX);
				return true;
				
			}
			
			return false;
		}
	}
    
	/// <summary>
	/// Clears the game over flag so input is read again, e.g. after the continue dialog.
	/// </summary>
	public void ContinueGame () {
		gameOver = false;
	}
    
    
	/// <summary>
	/// Same choice as for the joker; tapping a cone later shuffles the board in CheckBombClicked.
	/// </summary>
	public bool CheckAddCandyCaneExtras () {
		if (this.stallMovement) {
			return false;
		}else{
			ArrayList boardItmes = new ArrayList();
			for (short i = 1; i <= this.noRows; i++) {
				for (short j = 1; j <= this.noCols; j++) {
					if( gameSymbols[i][j].IsJoker || gameSymbols[i][j].IsBomb || gameSymbols[i][j].IsCone){
						continue;
					}
					boardItmes.Add(gameSymbols[i][j]);
				}
			}
			if( boardItmes.Count > 0 ){
				this.stallMovement = true;
				int index = UnityEngine.Random.Range(0, boardItmes.Count);
                
				SymbolController symbolController = (SymbolController)boardItmes[index];
				StartCoroutine("AddBonusAnimation", new ArrayList(){symbolController.Renderer, this.coneSprite});
				symbolController.IsCone =true;
				return true;
				
			}
			
			return false;
		}
	}
	/// <summary>
	/// Swaps random pairs of distinct playable cells until fewer than two remain, so a board with
	/// an odd cell count keeps one cell in place: 3×3 makes 4 swaps.
	/// </summary>
	public bool CheckRandomizeBoard () {
		if (this.stallMovement) {
			return false;
		}
		this.stallMovement = true;
		
		this.uiElements.uiSpecialsEffects.PlayMixerAnimation ();
		ArrayList tempIndexList = new ArrayList();
		int totalIndexes = this.noRows*this.noCols;
		for (int i = 1; i <= totalIndexes; i++) {
			tempIndexList.Add(i);
		}
		
		// Both cells are drawn without repeats, so each cell is swapped at most once.
		while(tempIndexList.Count > 0) {
			int listIndex = UnityEngine.Random.Range (0, tempIndexList.Count);
			int index = (int)tempIndexList [listIndex];
			tempIndexList.RemoveAt (listIndex);
			
			if( tempIndexList.Count > 0 ){
				int listIndex2 = UnityEngine.Random.Range (0, tempIndexList.Count);
				int index2 = (int)tempIndexList [listIndex2];
				tempIndexList.RemoveAt (listIndex2);
                
				int rowIndex1 = (int) Mathf.Ceil((float)index/(float)noCols);
				int colIndex1 = index%noCols;
				colIndex1 = (colIndex1 == 0)?noCols:colIndex1;
				colIndex1 = (colIndex1 == 0)?noCols:colIndex1;
                
				int rowIndex2 = (int) Mathf.Ceil((float)index2/(float)noCols);
				int colIndex2 = index2%noCols;
				colIndex2 = (colIndex2 == 0)?noCols:colIndex2;
				SymbolController tempController = gameSymbols[rowIndex1][colIndex1];
				
				gameSymbols[rowIndex1][colIndex1] = gameSymbols[rowIndex2][colIndex2];
				gameSymbols[rowIndex2][colIndex2] = tempController;
				gameSymbols[rowIndex1][colIndex1].Row= rowIndex1;
				gameSymbols[rowIndex1][colIndex1].Col= colIndex1;
				
				
				gameSymbols[rowIndex2][colIndex2].Row= rowIndex2;
				gameSymbols[rowIndex2][colIndex2].Col= colIndex2;
				
				// Read after the array swap: each object is still at its old cell, so position1 is
				// the second cell's spot and position2 the first's, and each object is sent to the
				// other spot, which is its new cell.
				Vector3 position1 = gameSymbols[rowIndex1][colIndex1].transform.position;
				Vector3 position2 = gameSymbols[rowIndex2][colIndex2].transform.position;


				// Lock overlays jump straight to their symbol's destination.
				if (gameSymbols [rowIndex2] [colIndex2].IsLocked && gameSymbols [rowIndex2] [colIndex2].ExtrasLockObject != null) {
					gameSymbols [rowIndex2] [colIndex2].ExtrasLockObject.transform.position = gameSymbols [rowIndex1] [colIndex1].transform.position;
				}
				if (gameSymbols [rowIndex1] [colIndex1].IsLocked && gameSymbols [rowIndex1] [colIndex1].ExtrasLockObject != null) {
					gameSymbols [rowIndex1] [colIndex1].ExtrasLockObject.transform.position = gameSymbols [rowIndex2] [colIndex2].transform.position;
				}
				
				
				processedShuffleElements++;
				this.StartCoroutine ("MoveFromToRandom",new ArrayList(){gameSymbols[rowIndex1][colIndex1].gameObject,position2});
				
				processedShuffleElements++;
				this.StartCoroutine ("MoveFromToRandom",new ArrayList(){gameSymbols[rowIndex2][colIndex2].gameObject,position1});
			}
		}
		return true;
	}

	/// <summary>
	/// Same glide as MoveFromTo, but the last mover only resyncs the ring and releases input,
	/// without checking the board.
	/// </summary>
	private IEnumerator MoveFromToRandom(ArrayList args){
		GameObject fromObject = (GameObject)args[0];
		Vector3 endPos = (Vector3)args[1];
		Vector3 startPos = fromObject.transform.position;
		float startTime = Time.time; //Store the current time
		fromObject.transform.position = endPos;
		while (Vector3.Distance (startPos, endPos) > 0.05f) {
			startPos = Vector3.Lerp (startPos,endPos, (Time.time - startTime) * 0.5f);
			fromObject.transform.position = startPos;
			yield return null;
		}
		fromObject.transform.position = endPos;

		if (--this.processedShuffleElements <= 0) {
			this.stallMovement=false;
			this.CheckSides();
		}
	}

	
	/// <summary>
	/// Adds between 1 and MaxNoLocks - currentNumberOfLocks locks while below the limit; with a
	/// limit of 3 and 1 lock, diffLocks is 3 and Range gives 1 or 2.
	/// </summary>
	public void CheckAddLock(){
		if (DataManager.Instance.CurrentLevel.MaxNoLocks > 0) {
		
			int diffLocks = DataManager.Instance.CurrentLevel.MaxNoLocks - this.currentNumberOfLocks+1;
			if(diffLocks > 1){
			int locksToAdd = UnityEngine.Random.Range(1,diffLocks);
			if( locksToAdd > 0 ){
				ArrayList unlockedSymbols = new ArrayList();
				for (short i = 1; i <= this.noRows; i++) {
					for (short j = 1; j <= this.noCols; j++) {
						if( gameSymbols[i][j].IsLocked){
							continue;
						}
						unlockedSymbols.Add(gameSymbols[i][j]);
					}
				}
				// Each pass counts as a lock whether or not its LockChance roll succeeds, so at
				// most locksToAdd tries are made.
				for (int trys = 0, locked = 0; locked < locksToAdd && (trys < locksToAdd && unlockedSymbols.Count > 0); trys++,locked++) {
					if (UnityEngine.Random.Range (0.0f, 1.0f) <= DataManager.Instance.CurrentLevel.LockChance) {
						int listIndex = UnityEngine.Random.Range (0, unlockedSymbols.Count);
						
						SymbolController symbolController = (SymbolController)unlockedSymbols [listIndex];
						unlockedSymbols.RemoveAt (listIndex);
						this.currentNumberOfLocks++;
						AddLockFlag(symbolController.Row, symbolController.Col);
					}
				}
			}
			}
		}
	}

	/// <summary>
	/// Shows the power-up effect over the symbol for one second, then swaps in the new sprite,
	/// releases input and resyncs the ring so its copies show the change.
	/// </summary>
	public IEnumerator AddBonusAnimation (ArrayList args) {

		SpriteRenderer spriteRenderer = (SpriteRenderer)args [0];
		Sprite sprite = (Sprite)args [1];
		Vector3 position = spriteRenderer.transform.position;
		
		GameObject newSpriteGameObject = Instantiate (addBonusExtraEffectPrefab, position, Quaternion.identity);
		newSpriteGameObject.GetComponent<SpriteRenderer>().sprite = sprite;
		newSpriteGameObject.SetActive (true);
		yield return new WaitForSeconds (1);
		stallMovement =false;
		spriteRenderer.sprite = sprite;
		this.CheckSides ();

		// Waits one more frame before destroying the effect object.
		yield return null;
		Destroy (newSpriteGameObject);
	}

	/// <summary>
	/// When the moved row is row 1 or row noRows, the ring row that mirrors it is copied again so
	/// vertical wrapping stays right.
	/// </summary>
	public void CheckHorizontalDummyUpdate () {
		if( this.selectedRow == 1 ){
			for (short i = 1; i <= this.noCols; i++) {
				this.gameSymbols [this.noRows+1] [i].CopyFrom (this.gameSymbols [selectedRow] [i],this.freezLocksPooler,this.extrasSymbolsPooler, this);
				this.gameSymbols [this.noRows+1]  [i].Row = this.noRows + 1;
				this.gameSymbols [this.noRows+1]  [i].Col = i;
			}
		}else if( this.selectedRow == this.noRows  ){
			for (short i = 1; i <= this.noCols; i++) {
				this.gameSymbols [0] [i].CopyFrom (this.gameSymbols [selectedRow][i],this.freezLocksPooler,this.extrasSymbolsPooler, this);
				this.gameSymbols [0]  [i].Row = 0;
				this.gameSymbols [0]  [i].Col = i;
			}
		}
	}

	/// <summary>
	/// Column version: column 1 feeds ring column noCols+1 and column noCols feeds column 0.
	/// </summary>
	public void CheckVerticalDummyUpdate () {
		if( this.selectedCol == 1 ){
			for (short i = 1; i <= this.noRows; i++) {
				this.gameSymbols [i] [noCols + 1].CopyFrom (this.gameSymbols [i][selectedCol],this.freezLocksPooler,this.extrasSymbolsPooler, this);
				this.gameSymbols [i]  [noCols+1].Row = i;
				this.gameSymbols [i]  [noCols+1].Col = noCols + 1;
			}
		}else if( this.selectedCol == this.noCols  ){
			for (short i = 1; i <= this.noRows; i++) {
				this.gameSymbols [i] [0].CopyFrom (this.gameSymbols [i][selectedCol],this.freezLocksPooler,this.extrasSymbolsPooler, this);
				this.gameSymbols [i]  [0].Row = i;
				this.gameSymbols [i]  [0].Col = 0;
			}
		}
	}

	/// <summary>
	/// Rotates the row's references one slot right; the right ring object is recycled as the new
	/// left ring cell. A row a,b,c with copies c' and a' becomes c',a,b, with a' turned into a copy
	/// of b on the left and c as the right ring.
	/// </summary>
	public void ShiftRight () {
		SymbolController symbolController = this.gameSymbols [this.selectedRow] [noCols+1];
		Vector3 position = this.gameSymbols [this.selectedRow] [0].transform.position;
		position.x -= gameSymbolRender.bounds.size.x;
		
		// Objects keep their world positions; only their slots and Col change, because the drag
		// goes on moving them.
		for (int i = noCols+1; i > 0; i--) {
			this.gameSymbols [this.selectedRow] [i] = this.gameSymbols [this.selectedRow] [i - 1];
			this.gameSymbols [this.selectedRow] [i].Col = i;
		}

		// Placed one cell left of the old left ring so the spacing holds.
		this.gameSymbols [this.selectedRow] [0] = symbolController;
		symbolController.transform.position = position;

		// The new left ring copies the new last playable cell, matching CheckSides.
		symbolController.CopyFrom (this.gameSymbols [this.selectedRow] [noCols],this.freezLocksPooler,this.extrasSymbolsPooler, this);

		this.CheckHorizontalDummyUpdate ();
	}

	/// <summary>
	/// Mirror of ShiftRight: the left ring object is recycled on the right, one cell past the old
	/// right ring, and copies column 1.
	/// </summary>
	public void ShiftLeft () {
		SymbolController symbolController = this.gameSymbols [this.selectedRow] [0];

		Vector3 position = this.gameSymbols [this.selectedRow] [noCols+1].transform.position;
		position.x += gameSymbolRender.bounds.size.x;
		
		for (int i = 0; i < noCols+1; i++) {
			this.gameSymbols [this.selectedRow] [i] = this.gameSymbols [this.selectedRow] [i + 1];
			this.gameSymbols [this.selectedRow] [i].Col = i;
		}
		
		this.gameSymbols [this.selectedRow] [noCols+1] = symbolController;

		symbolController.transform.position = position;
		
		symbolController.CopyFrom (this.gameSymbols [this.selectedRow] [1],this.freezLocksPooler,this.extrasSymbolsPooler, this);

		this.CheckHorizontalDummyUpdate ();
	}

	/// <summary>
	/// Rotates the column's references one slot up; the top ring object is recycled below row 0 as
	/// a copy of the new top row.
	/// </summary>
	public void ShiftUp () {
		SymbolController symbolController = this.gameSymbols [this.noRows+1] [this.selectedCol];

		Vector3 position = this.gameSymbols [0] [this.selectedCol].transform.position;
		position.y -= gameSymbolRender.bounds.size.y;
		
		for (int i = noRows+1; i > 0; i--) {
			this.gameSymbols [i] [this.selectedCol] = this.gameSymbols [i - 1] [this.selectedCol];
			this.gameSymbols [i] [this.selectedCol].Row = i;
		}

		this.gameSymbols [0] [this.selectedCol] = symbolController;

		symbolController.transform.position = position;
		
		symbolController.CopyFrom (this.gameSymbols [this.noRows][this.selectedCol],this.freezLocksPooler,this.extrasSymbolsPooler, this);

		this.CheckVerticalDummyUpdate ();
	}

	/// <summary>
	/// Mirror of ShiftUp: the bottom ring object is recycled above the top ring and copies the new
	/// row 1.
	/// </summary>
	public void ShiftDown () {
		SymbolController symbolController = this.gameSymbols [0] [this.selectedCol];

		Vector3 position = this.gameSymbols [noRows+1] [this.selectedCol].transform.position;
		position.y += gameSymbolRender.bounds.size.y;

		for (int i = 0; i < noRows+1; i++) {
			this.gameSymbols [i] [this.selectedCol] = this.gameSymbols [i + 1] [this.selectedCol];
			this.gameSymbols [i] [this.selectedCol].Row = i;
		}
		
		this.gameSymbols [noRows+1] [this.selectedCol] = symbolController;

		symbolController.transform.position = position;
		
		symbolController.CopyFrom (this.gameSymbols [1][this.selectedCol],this.freezLocksPooler,this.extrasSymbolsPooler, this);

		this.CheckVerticalDummyUpdate ();
	}
	
	/// <summary>
	/// Moves the grabbed line by the delta along its axis, rotating the array first when the anchor
	/// would pass half a cell from the centre; blocked lines never rotate.
	/// </summary>
	private void updateLevelObjects (float slideMagnitudeX,float slideMagnitudeY,bool isBlocked)
	{
		if( this.horizontalScroll ){
			Vector3 start = this.gameSymbols [this.selectedRow] [1].gameObject.transform.position;
			start.x += slideMagnitudeX;
			bool move2Position = true;
			if( isBlocked ){
				// A blocked line may only move within a twentieth of a cell of the centre: with
				// 1-unit cells, ±0.05. A delta that would leave this zone is ignored, and any snap
				// is redone.
				if( !(start.x < startGameObjectPosition.x + gameSymbolRender.bounds.size.x/20.0f && start.x > startGameObjectPosition.x - gameSymbolRender.bounds.size.x/20.0f) ){
					move2Position = false;
					isSnapping=false;
				}
			}else if( start.x > startGameObjectPosition.x + gameSymbolRender.bounds.size.x/2.0f  ){
				this.ShiftRight();
				this.isSnapping=false;
				this.hasUpdatedObject = true;
				
			}else if( start.x < startGameObjectPosition.x - gameSymbolRender.bounds.size.x/2.0f ){
				this.ShiftLeft();
				this.isSnapping=false;
				this.hasUpdatedObject = true;
			}
			if( move2Position ){
				for( short i=0; i <= noCols+1 ; i++ ){
					
					GameObject gameObj = this.gameSymbols [this.selectedRow] [i].gameObject;
					Vector3 pos = gameObj.transform.position;
					pos.x+=slideMagnitudeX;
					
					gameObj.transform.position = pos;
				}
			}
			
		}else if( this.verticalScroll ){
			Vector3 start = this.gameSymbols [1] [this.selectedCol].gameObject.transform.position;
			start.y += slideMagnitudeY;
			bool move2Position = true;
			if( isBlocked ){
				if( !(start.y < startGameObjectPosition.y + gameSymbolRender.bounds.size.y/20.0f && start.y > startGameObjectPosition.y - gameSymbolRender.bounds.size.y/20.0f) ){
					move2Position = false;
					isSnapping=false;
				}
			}else if( start.y > startGameObjectPosition.y + gameSymbolRender.bounds.size.y/2.0f  ){
				this.ShiftUp();
				this.isSnapping=false;
				this.hasUpdatedObject = true;
				
			}else if( start.y < startGameObjectPosition.y - gameSymbolRender.bounds.size.y/2.0f ){
				this.ShiftDown();
				this.isSnapping=false;
				this.hasUpdatedObject = true;
			}
			
			if( move2Position ){
				for( short i=0; i <= noRows+1 ; i++ ){
					
					GameObject gameObj = this.gameSymbols [i] [this.selectedCol].gameObject;
					Vector3 pos = gameObj.transform.position;
					pos.y+=slideMagnitudeY;
					
					gameObj.transform.position = pos;
				}
			}
		}
	}

	
	
	/// <summary>
	/// Neither won nor quit means out of moves or sequences, which offers the continue dialog;
	/// otherwise the end dialog is shown, and a loss after the first spent move costs a life.
	/// </summary>
	public void ShowGameOverDialog (bool hasWon, bool hasQuit) {
		this.gameOver= true;
		if (!hasWon && !hasQuit) {
			this.continueDialog.ShowDialog ();
		} else {
            uiElements.gameDialog.ShowDialog (hasWon);
			if( !hasWon && this. gameStarted)
				DataManager.Instance.RemoveLife ();
		}
	}

	/// <summary>
	/// Loads the scene with build index 1 asynchronously.
	/// </summary>
	public static void LoadMenu () {
		Application.LoadLevelAsync (1);
	}

	/// <summary>
	/// Quitting always costs a life, whether or not a move was spent.
	/// </summary>
	public void QuitGame () {
		DataManager.Instance.RemoveLife();
		LoadMenu ();
	}

	/// <summary>
	/// During a started game that is not over, pausing the app takes a life and resuming gives it
	/// back.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (!gameOver && gameStarted) {
			if( pauseStatus ){
                DataManager.Instance.RemoveLife();
			}else if( !pauseStatus ){
                DataManager.Instance.AddLife();
			}
		}
    }

	/// <summary>
	/// Serializable so the inspector can fill these references; scoreLevelMaterial is overwritten
	/// in Awake from scoreLevelBar.
	/// </summary>
	[Serializable]
	public class UiElements {
		public Text scoreText;
		public Text remainingSetsText;
		public Text remainingMovesText;
		public GameObject scoreLevelBar;
		public Material scoreLevelMaterial;

		public GameDialog gameDialog;
		public PauseDialog descDialog;

		public GameObject SpecialsContainer;

		public UISpecialsScript uiSpecialsEffects;
		
	}

    
	/// <summary>
	/// Active result set indexes: Start creates the set, and CheckForResult replaces it through its
	/// out parameter.
	/// </summary>
	HashSet<int> setIndexes;
	bool gameOver;

	/// <summary>
	/// Set by the first spent move; it decides whether pausing or losing costs a life.
	/// </summary>
	bool gameStarted;
    
	/// <summary>
	/// Symbol under the current grab, or null; ClearResultBoard resets it after each grab.
	/// </summary>
	private SymbolController clickedObject;

	private RectTransform resultTransform;

	private Vector3 boardScaleVector;

	/// <summary>
	/// Symbols cleared this turn, kept active until ClearDirtyBoardSymbols deactivates them.
	/// </summary>
	private ArrayList dirtyBoardSymbols;

    
	/// <summary>
	/// First pick in swap mode; the second pick is read from clickedObject.
	/// </summary>
	private SymbolController prevClickedSwapObject;

	private bool isSwapping;

	/// <summary>
	/// Number of sprites random symbols are drawn from, set in Awake.
	/// </summary>
	private short gameSpritesCount;
}
