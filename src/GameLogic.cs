/*
 * Picks, places and detects symbol patterns on a grid board of SymbolController cells, with one
 * shared instance holding the current pattern sets. UpdateResultsArray loads the level's pool of
 * pattern types. FindResultType then draws one type, lays out its cells in a 3x3 frame, fills some
 * cells with concrete sprite indexes, and stores the pattern in resultsSets under a set index.
 * FindResult turns a stored pattern into symbols to spawn: positioned cells for an empty board, or
 * a list of sprite indexes that allows for what is already on the board. CheckForResult slides
 * every stored pattern over the board and groups matched cells as ResultItem nodes.
 * CheckCrusherExtras widens each group breadth-first through cells with crusher extras, using each
 * cell's Visited flag so no cell joins twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameLogic
{
    public const int ALL_RESULTS_LENGTH = 10;
    /// <summary>
    /// Marker stored in a pattern cell's z component. It means the cell may hold any symbol, but
    /// all such cells in one match must hold the same one. Any other z value is a fixed sprite
    /// index that the board cell must equal.
    /// </summary>
    public const int RESULT_SYMBOL_SAME = -100;
    public const int RESULT_SYMBOL_JOKER = -101;
    /// <summary>
    /// Centre of the 3x3 pattern frame. CheckForResult maps pattern cell (x, y) anchored at board
    /// cell (i, j) to row i + X_RESULT_CENTER - y and column j + Y_RESULT_CENTER - x. So this value
    /// shifts the row and Y_RESULT_CENTER shifts the column, and a pattern lies on the board
    /// flipped on both axes.
    /// </summary>
    private int X_RESULT_CENTER = 1;
    private int Y_RESULT_CENTER = 1;

    /// <summary>
    /// Each value selects one hard-coded layout in FindResultType. The digit at the end of each
    /// name equals the number of cells in its layout: five, or eight for SQUARE8.
    /// </summary>
    public enum ResultType {PLUS5 = 0, UPT5 = 1, LEFTT5 = 2, RIGHTT5 = 3, DOWNT5 = 4, UPL5 = 5, LEFTL5 = 6, RIGHTL5 = 7, DOWNL5 = 8,               
                            LEFTC5 = 9, RIGHTC5 = 10, DOWNC5 = 11, UPC5 = 12, LEFTZ5 = 13, RIGHTZ5 = 14, DOWNZ5 = 15, UPZ5 = 16, X5 = 17, SQUARE8 = 18};
    /// <summary>
    /// Pool of sprite indexes used to draw a common symbol when the board supplies none. Every
    /// random draw from it needs at least one entry, because an index of 0 into an empty ArrayList
    /// throws.
    /// </summary>
    private ArrayList initialSymbolsIndexes; 
    public ArrayList InitialSymbolsIndexes { get { return initialSymbolsIndexes;} }
    private static GameLogic instance;
    /// <summary>
    /// Created on first access. The constructor is private, so this property is the only way to
    /// obtain the object and the state it holds.
    /// </summary>
    public static GameLogic Instance
    {
        get 
	    {
            if (instance == null)
                instance = new GameLogic();
            return instance;
        }
    }
    /// <summary>
    /// Board size. All scans read the board with 1-based indexes, rows 1..noRows and columns
    /// 1..noCols, so both values must be set before any scan. Their product is the cell count that
    /// several methods use as a capacity limit.
    /// </summary>
    public short noRows; // Rows
    public short noCols; // Colls
    private ResultType resultType;
    /// <summary>
    /// Pool of ResultType values for the current level. FindResultType draws from it uniformly, so
    /// a type listed twice is twice as likely to be picked.
    /// </summary>
    private ArrayList resultsArray;
    /// <summary>
    /// Live patterns keyed by set index. Each value is a list of Vector3 cells with x as column
    /// offset, y as row offset, and z as a sprite index or RESULT_SYMBOL_SAME.
    /// </summary>
    private Dictionary<int, ArrayList> resultsSets;
    private ResultType[] allResultsArray;

    private GameLogic()
    {
        initialSymbolsIndexes = new ArrayList();
        resultsArray = new ArrayList();
        resultsSets = new Dictionary<int, ArrayList>();
    }

    /// <summary>
    /// Fills the pool with 0..maxIndexes-1, replacing any earlier content. With maxIndexes 4 the
    /// pool is 0, 1, 2, 3. A value of zero or less leaves the pool empty.
    /// </summary>
    public void SetResultIndexes(Sprite[] resultSprites, int maxIndexes)
    {
        initialSymbolsIndexes.Clear();
        for (int i = 0; i < maxIndexes; i++)
            initialSymbolsIndexes.Add(i);
    }

    public void FindRandomExtras()
    {

    }

    /// <summary>
    /// Resets the level's pattern state. Clearing resultsSets drops every stored pattern, so
    /// FindResult with updateResultsGrid false must not run for a set index until FindResultType
    /// has stored it again. This method must run before FindResultType, which draws from
    /// resultsArray.
    /// </summary>
    public void UpdateResultsArray()
    {
        resultsArray.Clear();
        resultsSets.Clear();
        resultsArray.AddRange(DataManager.Instance.CurrentLevel.ResultsArray);
    }

    /// <summary>
    /// Works out which symbols to spawn so that the pattern for setIndex can appear. Output goes to
    /// items2Add, keyed by cell, when the board is null. Otherwise it goes to spriteIndexes2Add as
    /// a bare list of sprite indexes with no positions. The chosen pattern comes back through
    /// result.
    /// </summary>
    public void FindResult(SymbolController[][] currentBoard, out ArrayList result, Dictionary<string, int> items2Add,
                                ArrayList spriteIndexes2Add, int setIndex, bool updateResultsGrid)
    {

        // A true value draws and stores a new pattern. A false value reuses the stored one, and
        // the dictionary indexer throws KeyNotFoundException if setIndex was never stored.
        if (updateResultsGrid)
            FindResultType(out result, setIndex);
        else
            result = resultsSets[setIndex];

        ArrayList resultCheckList = new ArrayList();

        /**
          * Empty board case 
         */
        if (currentBoard == null)
        {
            // resultCheckList is still empty here; FindResultEmptyTable fills it with every cell
            // number before drawing from it.
            FindResultEmptyTable(resultCheckList, items2Add, result);

            return;
        }
        else
        {
            // Nothing is added once the pending list already holds a full board's worth of sprite
            // indexes.
            if(spriteIndexes2Add.Count >= noRows * noCols)
				return;
        }
        
        /** 
          * Computing board state 
         */
        Dictionary<int, int> symbolCounts = new Dictionary<int, int>();
        // Maps each occurrence count to the sprite indexes that occur that many times, sorted by
        // count in ascending order. Board counts of sprite 3 ×4, sprite 7 ×2 and sprite 9 ×2 give
        // 2 → [7, 9] and 4 → [3].
        SortedList<int, ArrayList> reverseIndexes = new SortedList<int, ArrayList>();
        for (int i = 1; i <= noRows; i++)
            for (int j = 1; j <= noCols; j++)
            {
                // Empty cells get the 1-based linear index (i - 1) * noCols + j, the same scheme
                // FindResultEmptyTable decodes. With 6 columns, cell (2,3) becomes 9.
                // Null or inactive cells count as empty and are left out of the symbol counts.
                if (currentBoard[i][j] != null && currentBoard[i][j].gameObject.activeInHierarchy == true)
                {
                    if (symbolCounts.ContainsKey(currentBoard[i][j].SpriteIndex))
                    {
                        symbolCounts[currentBoard[i][j].SpriteIndex]++;
                    }
                    else
                        symbolCounts.Add(currentBoard[i][j].SpriteIndex, 1);
                }
                else
                    resultCheckList.Add((i - 1) * noCols + j);
            }

        // compute the reverse index
        foreach (int spriteIndex in symbolCounts.Keys)
        {
            if (!reverseIndexes.ContainsKey(symbolCounts[spriteIndex]))
            {
                ArrayList indexes = new ArrayList();
                indexes.Add(spriteIndex);
                reverseIndexes.Add(symbolCounts[spriteIndex], indexes);
            }
            else
                reverseIndexes[symbolCounts[spriteIndex]].Add(spriteIndex);
        }

            int commonSpriteIndex = 0; // Al catalea grup are cele mai multe sprite-uri
                       

            // First case - no sprites matching - pick one randomly 
            if (reverseIndexes.Count == 0)
            {
                // No active symbol on the board, so every SAME cell of the pattern gets one
                // randomly drawn pool symbol. Fixed cells keep their own index. The whole pattern
                // is added, because nothing on the board can complete it.
                commonSpriteIndex = (int)initialSymbolsIndexes[UnityEngine.Random.Range(0, initialSymbolsIndexes.Count)];
                
                for (short i = 0; i < result.Count; i++)
                {
                    if ((int)((Vector3)result[i]).z != RESULT_SYMBOL_SAME)
                        spriteIndexes2Add.Add((int)((Vector3)result[i]).z);
                    else
                        spriteIndexes2Add.Add(commonSpriteIndex);
                }

                return;
            }

            // Second case - there are matching sprites
            int maxClonesLength = reverseIndexes.Count; // ii dau mapei reverseIndexes, sortate crescator dupa "cheie"
            // Limits the choice to the three highest count groups. Counts {1, 2, 4, 5} make four
            // groups, so groupsRange is 1 and crtIndex falls in 1..3, giving chosenCount 2, 4 or
            // 5. With three or fewer groups, any group can be picked.
            int groupsRange = maxClonesLength < 3 ? 0 : maxClonesLength - 3;
            int crtIndex = UnityEngine.Random.Range(groupsRange, maxClonesLength); // dau random un index intre minim si lungimea maxima
            // chosenCount is not a sprite index; commonSpriteIndex is then a symbol that occurs
            // exactly that many times.
            int chosenCount = reverseIndexes.Keys[crtIndex]; // aleg itemul de pe pozitia random dintro intre mapei
            // Ties inside the chosen count group are broken at random.
            commonSpriteIndex = (int)reverseIndexes[chosenCount][UnityEngine.Random.Range(0, reverseIndexes[chosenCount].Count)]; // aleg un item random din lista
            // iar apoi aleg un spriteIndex random din  lista acelui item
            int jokerItems = 0; // inregistrez itemii joker care au fost adaugati pt a sti cand ca sa ma opresc din a adauga

            // Builds only the missing part of the pattern. Fixed symbols are offset against board
            // copies one by one, and SAME cells are offset by the chosen symbol's board count.
            for (short i = 0; i < result.Count; i++)
            {
                if ((int)((Vector3)result[i]).z != RESULT_SYMBOL_SAME)
                {
                    // A fixed symbol already on the board is skipped while the board still has
                    // one of it not yet counted; symbolCounts is used up per symbol.
                    if (!symbolCounts.ContainsKey((int)((Vector3)result[i]).z)) // daca nu se gaseste in cele ce erau pe tabla
                        spriteIndexes2Add.Add((int)((Vector3)result[i]).z);
                    else if (symbolCounts[(int)((Vector3)result[i]).z]-- <= 0) // daca gasesc itemi pe tabla pt acel spriteIndex dar am adaugat deja quantida necesara
                        spriteIndexes2Add.Add((int)((Vector3)result[i]).z);
                    else
                        continue;
                }
                else
                {
                    // The first chosenCount SAME cells are taken as already on the board, and only
                    // the rest are added. With chosenCount 3 and five SAME cells, two copies of
                    // commonSpriteIndex are added.
                    if (jokerItems++ >= chosenCount)
                        spriteIndexes2Add.Add(commonSpriteIndex);
                }
            }
    }

	/// <summary>
	/// Returns a new list holding the same items in random order by repeatedly moving a random
	/// element across. The caller's inputList ends up empty, so a caller that still needs it must
	/// pass a copy.
	/// </summary>
	public ArrayList ShuffleList(ArrayList inputList) 
	{
	    ArrayList randomList = new ArrayList(); 
	 
	    int randomIndex = 0;
	    while (inputList.Count > 0) { 
	        randomIndex = UnityEngine.Random.Range(0, inputList.Count); //Choose a random object in the list
	        randomList.Add(inputList[randomIndex]); //add it to the new, random list
	        inputList.RemoveAt(randomIndex); //remove to avoid duplicates
	    }
	 
	    return randomList; //return the new random list
	}


    /// <summary>
    /// Places the pattern's symbols on distinct random cells of an empty board. A key is the row
    /// number's text followed by the column number's text. SAME cells all get one symbol drawn from
    /// the pool. The layout of the pattern is not kept; only its symbols are scattered.
    /// </summary>
    private void FindResultEmptyTable(ArrayList resultCheckList, Dictionary<string, int> items2Add, ArrayList result)
    {
        // Results are already unique 
        // Compute number of positions to update - 

        if (items2Add.Count >= noRows * noCols)
            return;


        // One common symbol is drawn per call, so every SAME cell placed in this call matches.
        int commonSpriteIndex = (int)initialSymbolsIndexes[UnityEngine.Random.Range(0, initialSymbolsIndexes.Count)];
        // Cells are numbered 1..noRows*noCols row by row; with 6 columns, cell 7 is row 2, column
        // 1.
        for (int i = 1; i <= noRows * noCols; i++)
            resultCheckList.Add(i);

        for (short i = 0; i < result.Count; i++)
        {
            // Drawing by value and then removing that value means no cell number is drawn twice in
            // one call.
            int randomIndex = (int)resultCheckList[UnityEngine.Random.Range(0, resultCheckList.Count)];
            resultCheckList.Remove(randomIndex);

            // Decodes the cell number. With 6 columns, number 9 gives row ceil(1.5) = 2 and column
            // 9 % 6 = 3. Number 12 gives row 2 and column 0, and the next step turns column 0 into
            // 6.
            int crtRow = (int)(Mathf.Ceil(randomIndex / (float)noCols));
            int crtCol = randomIndex % noCols;
            crtCol = crtCol == 0 ? noCols : crtCol;
            // If place is not reached, add cells
            // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
            if (!items2Add.ContainsKey(crtRow.ToString() + string.Empty + crtCol))
            {
                // A cell already present in items2Add keeps its earlier symbol, and this pattern
                // cell is dropped rather than moved elsewhere.
                if ((int)((Vector3)result[i]).z != RESULT_SYMBOL_SAME)
                    items2Add.Add(crtRow.ToString() + string.Empty + crtCol, (int)((Vector3)result[i]).z);
                else
                    items2Add.Add(crtRow.ToString() + string.Empty + crtCol, commonSpriteIndex);
            }

            // Stops as soon as every board cell has an entry, even if pattern cells remain.
            if (items2Add.Count >= noRows * noCols)
                break;
        }
    }

    /// <summary>
    /// Counts each sprite index over the whole board and lists the distinct indexes in first-seen
    /// order, then drops the most frequent one from both outputs. The outputs have the shapes of
    /// FindResultType's optional parameters. Every cell in 1..noRows × 1..noCols is dereferenced,
    /// so none may be null.
    /// </summary>
    public void GetCurrentItemsDictionary(SymbolController[][] currentBoard, out Dictionary<int, int> currentItemsDictionary, out ArrayList currentSpriteIndexes)
    {
        currentItemsDictionary = new Dictionary<int, int>();
        currentSpriteIndexes = new ArrayList();
        // The tracker moves only when a count rises above the best so far, so on a tie the sprite
        // that first reaches the higher count wins. With sprite 2 ×4 and sprite 5 ×4 in scan
        // order, sprite 2 is dropped if it reaches 4 first.
        int maxClonesIndex = 0;
        int maxItemsPerBoardClone = 1;
        for (short i = 1; i <= noRows; i++)
            for (short j = 1; j <= noCols; j++)
            {
                if (currentItemsDictionary.ContainsKey(currentBoard[i][j].SpriteIndex))
                {
                    currentItemsDictionary[currentBoard[i][j].SpriteIndex]++;
                    if (maxItemsPerBoardClone < currentItemsDictionary[currentBoard[i][j].SpriteIndex])
                    {
                        maxItemsPerBoardClone = currentItemsDictionary[currentBoard[i][j].SpriteIndex];
                        maxClonesIndex = currentBoard[i][j].SpriteIndex;
                    }
                }
                else
                {
                    currentItemsDictionary[currentBoard[i][j].SpriteIndex] = 1;
                    currentSpriteIndexes.Add(currentBoard[i][j].SpriteIndex);
                }

            }
        // If no sprite appears more than once, maxClonesIndex is still 0. In that case sprite 0 is
        // removed if present and nothing else is removed.
        if (currentSpriteIndexes.Count > 0)
        {
            currentSpriteIndexes.Remove(maxClonesIndex);
            currentItemsDictionary.Remove(maxClonesIndex);     
        }
    }

    // Metoda foloseste ResultType-ul curent asociat parametrului results pentru a adauga rezultatul corect. 
    // Se tine cont de maximul de simboluri Extra de random, daca e cazul
    public void FindResultType(out ArrayList result, int setIndex, ArrayList currentSpriteIndexes = null, Dictionary<int, int> currentItemsDictionary = null)
    {
        // Builds a fresh pattern, stores it under setIndex and returns it. A shape is drawn, every
        // cell starts as SAME, and then up to the level's MaxUseSymbolSprites cells get a concrete
        // sprite index. With board data passed in, those indexes come from symbols already on the
        // board and the board counts are consumed. Without it, they come from the pool or the
        // level's specific items.
        result = new ArrayList();

        // Needs a non-empty resultsArray. UpdateResultsArray must have loaded it, since a draw
        // from an empty list throws.
        resultType = (ResultType)resultsArray[UnityEngine.Random.Range(0, resultsArray.Count)];
        // Each case lists cells of the 3x3 frame as (x column offset, y row offset), all marked
        // SAME. Cell order matters later: CheckForResult takes the common symbol from the first
        // non-joker SAME cell it meets.
        switch (resultType)
        {
            case ResultType.PLUS5:

                result.Add(new Vector3(1f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1f, 2, RESULT_SYMBOL_SAME));

                break;

            case ResultType.LEFTT5:

                result.Add(new Vector3(1f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 1, RESULT_SYMBOL_SAME));

                break;

            case ResultType.UPT5:

                result.Add(new Vector3(1f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1f, 2, RESULT_SYMBOL_SAME));

                break;
            case ResultType.RIGHTT5:

                result.Add(new Vector3(1f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 1, RESULT_SYMBOL_SAME));

                break;
            case ResultType.DOWNT5:

                result.Add(new Vector3(1f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1f, 2, RESULT_SYMBOL_SAME));

                break;
            case ResultType.LEFTL5:

                result.Add(new Vector3(1f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 2, RESULT_SYMBOL_SAME));
            
                break;
            case ResultType.UPL5:
          
                result.Add(new Vector3(1f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 0, RESULT_SYMBOL_SAME));
            
                break;
            case ResultType.RIGHTL5:

                result.Add(new Vector3(0f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1f, 2, RESULT_SYMBOL_SAME));

                break;
            case ResultType.DOWNL5:
 
                result.Add(new Vector3(1f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2f, 0, RESULT_SYMBOL_SAME));
            
                break;
            case ResultType.X5:

                result.Add(new Vector3(1f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 2, RESULT_SYMBOL_SAME));
            
                break;
            // The eight border cells of the frame, leaving out the centre (1,1).
            case ResultType.SQUARE8:
            
                // Nu considera primul element
                result.Add(new Vector3(2f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1f, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 0, RESULT_SYMBOL_SAME));

                result.Add(new Vector3(2f, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 1, RESULT_SYMBOL_SAME));

                result.Add(new Vector3(2, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 2, RESULT_SYMBOL_SAME));
 
                break;
            case ResultType.LEFTZ5:

                result.Add(new Vector3(0, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 2, RESULT_SYMBOL_SAME));

                break;
            case ResultType.RIGHTZ5:

                result.Add(new Vector3(0, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 0, RESULT_SYMBOL_SAME));
                
                break;
            case ResultType.UPZ5:

                result.Add(new Vector3(0, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 2, RESULT_SYMBOL_SAME));

                break;
            case ResultType.DOWNZ5:
     
                result.Add(new Vector3(0, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 0, RESULT_SYMBOL_SAME));
                
                break;
            case ResultType.LEFTC5:
       
                result.Add(new Vector3(0, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 2, RESULT_SYMBOL_SAME));
                
                break;
            case ResultType.RIGHTC5:

                result.Add(new Vector3(2, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 2, RESULT_SYMBOL_SAME));

               break;
            case ResultType.UPC5:
         
                result.Add(new Vector3(0, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 0, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 1, RESULT_SYMBOL_SAME));

                break;
            case ResultType.DOWNC5:

                result.Add(new Vector3(0, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(0, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(1, 2, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 1, RESULT_SYMBOL_SAME));
                result.Add(new Vector3(2, 2, RESULT_SYMBOL_SAME));

                break;
        }

       
        // Getting spriteIndex for each symbol
        int remainingCells = result.Count;
        // counter limits how many candidates are tried. The test counter++ == MaxUseSymbolSprites
        // stops after exactly that many. A limit of 0 tries none, and a negative limit never stops
        // the loop early.
        int counter = 0;
        // Level-defined items each name a sprite index and a frame position (symbolCol,
        // symbolRow). They are tried in random order, each at most once.
        if (DataManager.Instance.CurrentLevel.SpecificItems != null && DataManager.Instance.CurrentLevel.SpecificItems.Length > 0)
        {
            ArrayList items = new ArrayList();
            items.AddRange(DataManager.Instance.CurrentLevel.SpecificItems);


            while (items.Count > 0)
            {
                // A candidate counts toward the limit even when the chance test below rejects it.
                if (counter++ == DataManager.Instance.CurrentLevel.MaxUseSymbolSprites)
                    break;

                int randomIndex = UnityEngine.Random.Range(0, items.Count);
                LvlSpecificItem symbolEntry = items[randomIndex] as LvlSpecificItem;
                items.RemoveAt(randomIndex);

                // A chance of zero or below rejects every item. Otherwise an item passes when a
                // uniform draw in [0, 1] is not above the chance, so a chance of 0.3 passes about
                // three draws in ten.
                if (DataManager.Instance.CurrentLevel.UseSymbolSpriteChance <= 0f)
                    continue;
                if (UnityEngine.Random.Range(0f, 1f) > DataManager.Instance.CurrentLevel.UseSymbolSpriteChance)
                    continue;

                // Found specific pattern
                //check if there are any symbol clones on board 
                if (currentSpriteIndexes != null && currentSpriteIndexes.Count > 0)
                {
                    // With board data, an item is applied only if its symbol is still on the board
                    // outside the most frequent group. One board copy is consumed, and the entry
                    // is removed when its count reaches zero. currentItemsDictionary must be
                    // non-null whenever currentSpriteIndexes is non-empty.
                    if (currentItemsDictionary.ContainsKey(symbolEntry.symbolIndex))
                    {
                        int symbolCounter = currentItemsDictionary[symbolEntry.symbolIndex];
                        if (symbolCounter <= 1)
                        {
                            currentItemsDictionary.Remove(symbolEntry.symbolIndex);
                        }
                        else
                            currentItemsDictionary[symbolEntry.symbolIndex]--;

                        // The item goes to the pattern cell whose x equals symbolCol and y equals
                        // symbolRow. If the shape has no cell there, nothing changes, although a
                        // board copy was already consumed above.
                        for (int resultIndex = 0; resultIndex < result.Count; resultIndex++)
                        {
                            Vector3 tmp = ((Vector3)result[resultIndex]);
                            if (tmp.x == symbolEntry.symbolCol && tmp.y == symbolEntry.symbolRow)
                            {
                                tmp.z = symbolEntry.symbolIndex;
                                result[resultIndex] = tmp;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Without board data, an item that passes the chance test is applied directly
                    // to its frame position.
                    for (int resultIndex = 0; resultIndex < result.Count; resultIndex++)
                    {
                        Vector3 tmp = ((Vector3)result[resultIndex]);
                        if (tmp.x == symbolEntry.symbolCol && tmp.y == symbolEntry.symbolRow)
                        {
                            tmp.z = symbolEntry.symbolIndex;
                            result[resultIndex] = tmp;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // Generic patterns
            ArrayList validResults = new ArrayList();

            // Candidate cells are chosen up front, each passing its own chance draw. Unlike the
            // specific-item path, a chance of exactly 0 is not rejected outright here.
            for (int i = 0; i < result.Count; i++)
            {
                if (DataManager.Instance.CurrentLevel.UseSymbolSpriteChance < 0f)
                    continue;
                if (UnityEngine.Random.Range(0f, 1f) > DataManager.Instance.CurrentLevel.UseSymbolSpriteChance)
                    continue;
                validResults.Add(i);
            }

            


            // Assigns a symbol to each candidate cell in random order until the candidates or the
            // limit run out.
            while (validResults.Count > 0)
            {
                if (counter++ == DataManager.Instance.CurrentLevel.MaxUseSymbolSprites)
                    break;

                int commonInitialSymbol = GameLogic.RESULT_SYMBOL_SAME;

                // With board data, a symbol is drawn from the board's remaining distinct symbols
                // and one copy is consumed. When none remain, the cell is still taken but keeps
                // RESULT_SYMBOL_SAME. Without board data, the symbol comes from the pool.
                if (currentSpriteIndexes != null)
                {
                    if (currentSpriteIndexes.Count > 0)
                    {
                        int randomIndex = UnityEngine.Random.Range(0, currentSpriteIndexes.Count);
                        commonInitialSymbol = (int)currentSpriteIndexes[randomIndex];
                        int symbolCounter = currentItemsDictionary[commonInitialSymbol];
                        if (symbolCounter <= 1)
                        {
                            currentItemsDictionary.Remove(commonInitialSymbol);
                            currentSpriteIndexes.RemoveAt(randomIndex);
                        }
                        else
                            currentItemsDictionary[commonInitialSymbol]--;
                    }
                }
                else
                    commonInitialSymbol = (int)initialSymbolsIndexes[UnityEngine.Random.Range(0, initialSymbolsIndexes.Count)];

                // The candidate is removed once used, so no cell is assigned twice.
                int randomIndex2 = UnityEngine.Random.Range(0, validResults.Count);
                int resultIndex = (int)validResults[randomIndex2];
                validResults.RemoveAt(randomIndex2);
                
                Vector3 tmp = ((Vector3)result[resultIndex]);
                tmp.z = commonInitialSymbol;
                result[resultIndex] = tmp;
                remainingCells--;
                
            }
        }
            
        
        // Replaces any pattern already stored under setIndex.
        resultsSets[setIndex] = result;
    }

    /// <summary>
    /// Drops one stored pattern; a key that is not present is ignored by Dictionary.Remove.
    /// </summary>
    public void removeFromSets(int setindex){
        resultsSets.Remove(setindex);
    }

    /// <summary>
    /// Number of patterns currently stored.
    /// </summary>
    public int getResultSetsCount(){
        return resultsSets.Count;
    }

    /// <summary>
    /// First key in the dictionary's enumeration order. It also returns 0 when no pattern is
    /// stored, which cannot be told apart from a real key 0 without checking getResultSetsCount.
    /// </summary>
    public int getFirstKey(){
        foreach (var s in resultsSets)
            return s.Key;
        return 0;
    }

    /// <summary>
    /// Returns the first key in enumeration order that differs from currentKey, not the key after
    /// it. With keys {0, 1, 2}, a call with 2 returns 0. The result is -1 when every key equals
    /// currentKey or none exist.
    /// </summary>
    public int getNextKey(int currentKey){
        foreach (var s in resultsSets){
            if(s.Key != currentKey)
                return s.Key;
        }
        return -1; // eeea! daca nu gaseste
    }


    /** 
         * Search for matching start symbols all over the board
         */
    private void CheckCrusherExtras(SymbolController[][] currentBoard, ResultItem startResultController)
    {
        // Breadth-first expansion from one matched cell. Each dequeued node with crusher extras
        // adds the cells its crush kinds reach as children. Children that have crusher extras of
        // their own are queued for expansion in turn. A node may have several crush kinds, and
        // each applies. The loop ends when the queue is empty, and Visited flags keep it finite.
        Queue<ResultItem> resultsQueue = new Queue<ResultItem>();

        resultsQueue.Enqueue(startResultController);

        do
        {
            ResultItem resultController = resultsQueue.Dequeue();

            // found the crusher extra symbol
            if (resultController.currentItem.HasCrusherExtras())
            {
                // AddItems2Result writes into the parent's two lists, so they must exist before
                // any crush kind runs. Every node reaching here was queued for having crusher
                // extras, so these lists are always created.
                if (resultController.relatedItemsPositions == null)
                    resultController.relatedItemsPositions = new ArrayList();
                if (resultController.relatedItems == null)
                    resultController.relatedItems = new ArrayList();
            }

            // The whole row is visited, including the crusher's own cell. That cell is already
            // Visited, so it only adds its position again.
            if (resultController.currentItem.isRowCrusher())
            {
                for (int i = 1; i <= noCols; i++)
                {
                    AddItems2Result(resultController.currentItem.Row, i, resultsQueue, resultController, currentBoard, false);
                }
            }
            if (resultController.currentItem.isColCrusher())
            {
                for (int i = 1; i <= noRows; i++)
                {
                    AddItems2Result(i, resultController.currentItem.Col, resultsQueue, resultController, currentBoard, false);
                }
            }
            // Every other cell with the same sprite index is added, but with skipQueue set.
            // Crusher extras on those cells are therefore not expanded from here.
            if (resultController.currentItem.isSameCrusher())
            {
                for (int i = 1; i <= noRows; i++)
                    for (int j = 1; j <= noCols; j++)
                    {
                        if (i == resultController.currentItem.Row && j == resultController.currentItem.Col)
                            continue;
                        if (resultController.currentItem.SpriteIndex == currentBoard[i][j].SpriteIndex)
                            AddItems2Result(i, j, resultsQueue, resultController, currentBoard, true);
                    }
            }
            // Walks the main diagonal outward in both directions from the crusher, stopping at the
            // board edge. From (3,3) on a 5×5 board it reaches (4,4), (5,5), (2,2) and (1,1).
            if (resultController.currentItem.isFirstDiagCrusher())
            {
                int i = 1;
                int j = 1;
                i = resultController.currentItem.Row + 1;
                j = resultController.currentItem.Col + 1;
                for (; i <= noRows && j <= noCols; i++, j++)
                {
                    if (i == resultController.currentItem.Row && j == resultController.currentItem.Col)
                        continue;
                    AddItems2Result(i, j, resultsQueue, resultController, currentBoard, false);
                }
                i = resultController.currentItem.Row - 1;
                j = resultController.currentItem.Col - 1;
                for (; i >= 1 && j >= 1; i--, j--)
                {
                    if (i == resultController.currentItem.Row && j == resultController.currentItem.Col)
                        continue;
                    AddItems2Result(i, j, resultsQueue, resultController, currentBoard, false);
                }
            }
            // check diagonal 2
            if (resultController.currentItem.isSecondDiagCrusher())
            {
                // Walks the other diagonal, down-left and then up-right. From (3,3) on a 5×5 board
                // it reaches (4,2), (5,1), (2,4) and (1,5).
                int i = 1;
                int j = 1;
                i = resultController.currentItem.Row + 1;
                j = resultController.currentItem.Col - 1;
                for (; i <= noRows && j >= 1; i++, j--)
                {
                    if (i == resultController.currentItem.Row && j == resultController.currentItem.Col)
                        continue;
                    AddItems2Result(i, j, resultsQueue, resultController, currentBoard, false);
                }
                i = resultController.currentItem.Row - 1;
                j = resultController.currentItem.Col + 1;
                for (; i >= 1 && j <= noCols; i--, j++)
                {
                    if (i == resultController.currentItem.Row && j == resultController.currentItem.Col)
                        continue;
                    AddItems2Result(i, j, resultsQueue, resultController, currentBoard, false);
                }
            }
            // A square of radius CrushRange around the crusher, clamped to the board. CrushRange 1
            // at row 1, column 4 on 6 columns covers rows 1..2 and columns 3..5, which is five
            // cells besides the crusher itself.
            if (resultController.currentItem.isRangeCrusher() || resultController.currentItem.isBombCrusher())
            {
                int start_j = resultController.currentItem.Col - resultController.currentItem.CrushRange < 1 ? 1 : resultController.currentItem.Col - resultController.currentItem.CrushRange;
                int start_i = resultController.currentItem.Row - resultController.currentItem.CrushRange < 1 ? 1 : resultController.currentItem.Row - resultController.currentItem.CrushRange;
                int end_i = resultController.currentItem.Row + resultController.currentItem.CrushRange < noRows ? resultController.currentItem.Row + resultController.currentItem.CrushRange : noRows;
                int end_j = resultController.currentItem.Col + resultController.currentItem.CrushRange < noCols ? resultController.currentItem.Col + resultController.currentItem.CrushRange : noCols;
                for (int i = start_i; i <= end_i; i++)
                {
                    for (int j = start_j; j <= end_j; j++)
                    {
                        if (i == resultController.currentItem.Row && j == resultController.currentItem.Col)
                            continue;
                        AddItems2Result(i, j, resultsQueue, resultController, currentBoard, false);
                    }
                }
            }
            // Makes CrushRange + 1 random picks, because i runs from 0 to CrushRange inclusive. A
            // pick that lands on the crusher is discarded, and a repeat pick finds the cell
            // already Visited, so fewer distinct cells may be added.
            if (resultController.currentItem.isRandomPosCrusher())
            {
                // Generate random positions on the board 
                for (int i = 0; i <= resultController.currentItem.CrushRange; i++)
                {
                    int randomColPos = UnityEngine.Random.Range(1, noCols + 1);
                    int randomRowPos = UnityEngine.Random.Range(1, noRows + 1);
                    if (randomRowPos == resultController.currentItem.Row && randomColPos == resultController.currentItem.Col)
                        continue;
                    AddItems2Result(randomRowPos, randomColPos, resultsQueue, resultController, currentBoard, false);
                }
            }
        }
        while (resultsQueue.Count > 0);
    }

    /// <summary>
    /// Links board cell (row, col) under resultController. It returns false, adding no node, if the
    /// cell is already Visited. Otherwise it marks the cell and adds it as a child. The cell is
    /// queued for expansion only when skipQueue is false and it has crusher extras.
    /// </summary>
    public bool AddItems2Result(int row, int col, Queue<ResultItem> resultsQueue, ResultItem resultController, SymbolController[][] currentBoard, bool skipQueue)
    {
        // The world position is recorded before the Visited check. relatedItemsPositions therefore
        // also lists cells that another node already owns, and can list the same cell more than
        // once.
        resultController.relatedItemsPositions.Add(currentBoard[row][col].transform.position);
        if (currentBoard[row][col].Visited)
            return false;
                
        currentBoard[row][col].Visited = true;
        ResultItem newResult = new ResultItem();
        newResult.currentItem = currentBoard[row][col];
        newResult.parentItem = resultController;
        resultController.relatedItems.Add(newResult);
        if (skipQueue == false && currentBoard[row][col].HasCrusherExtras())
            resultsQueue.Enqueue(newResult);

        return true;
    }

    /// <summary>
    /// Node of a result tree. The root made by CheckForResult or CreateResult holds matched cells
    /// as children. Crusher expansion hangs further cells under those children, and parentItem
    /// points back up.
    /// </summary>
    public class ResultItem
    {
        public SymbolController currentItem;
        public ResultItem parentItem;
        public ArrayList relatedItems;
        public ArrayList relatedItemsPositions;
        public int currentChildrenCount;

    }

    /// <summary>
    /// Tests every stored pattern at every board anchor. All matches across all sets go into a
    /// single group node. Each matched cell is taken once and marked Visited. setsIndexes receives
    /// the keys of sets that contributed at least one new cell. The result is true if any set
    /// matched anywhere, even if all its cells were already taken.
    /// </summary>
    public bool CheckForResult(SymbolController[][] currentBoard, out ResultItem resultGroupsParam, out HashSet<int> setsIndexes)
    {
        resultGroupsParam = null;
        bool hasFoundResult = false;
        setsIndexes = new HashSet<int>();

        for (short i = 1; i <= noRows; i++)
        {
            for (short j = 1; j <= noCols; j++)
            {
                foreach (KeyValuePair<int, ArrayList> pair in resultsSets)
                {
                    /*  
                     *  pair corespunde tuturor elementelor setului, adica toate elementele ce trebuiesc am vrea sa le gasim pe tabla. 
                     *  cand se iese din for-ul interior inseamna ca s-a terminat si for-ul exterior, trecandu-se la urmatorul set de elemente sau la urmatorul row,col
                     * 
                     */
                    ArrayList set = pair.Value;

                    // Reset for each anchor and set. It is fixed by the first non-joker SAME cell,
                    // and later SAME cells must equal it.
                    int commonSpriteIndex = RESULT_SYMBOL_SAME;
                    for (int k = 0; k < set.Count; k++)
                    {
                        // A pattern cell that falls off the board rejects this anchor for this
                        // set.
                        if (!(i + X_RESULT_CENTER - (int)((Vector3)set[k]).y >= 1 && j + Y_RESULT_CENTER - (int)((Vector3)set[k]).x >= 1 &&
                         i + X_RESULT_CENTER - (int)((Vector3)set[k]).y <= noRows && j + Y_RESULT_CENTER - (int)((Vector3)set[k]).x <= noCols)) {
                            break;
                        }
                        // A joker never sets the common symbol and matches any pattern cell. A
                        // SAME cell that is first and non-joker defines the common symbol and is
                        // accepted without further checks.
                        if (commonSpriteIndex == RESULT_SYMBOL_SAME && ((Vector3)set[k]).z == RESULT_SYMBOL_SAME && !currentBoard[i + X_RESULT_CENTER - (int)((Vector3)set[k]).y][j + Y_RESULT_CENTER - (int)((Vector3)set[k]).x].IsJoker)
                        {
                            commonSpriteIndex = currentBoard[i + X_RESULT_CENTER - (int)((Vector3)set[k]).y][j + Y_RESULT_CENTER - (int)((Vector3)set[k]).x].SpriteIndex;
                            if (k != set.Count - 1)
                                continue;
                        }
                        else if (!(currentBoard[i + X_RESULT_CENTER - (int)((Vector3)set[k]).y][j + Y_RESULT_CENTER - (int)((Vector3)set[k]).x].IsJoker
                            || (((Vector3)set[k]).z == RESULT_SYMBOL_SAME && currentBoard[i + X_RESULT_CENTER - (int)((Vector3)set[k]).y][j + Y_RESULT_CENTER - (int)((Vector3)set[k]).x].SpriteIndex == commonSpriteIndex) // Matches curent 
                            || currentBoard[i + X_RESULT_CENTER - (int)((Vector3)set[k]).y][j + Y_RESULT_CENTER - (int)((Vector3)set[k]).x].SpriteIndex == ((Vector3)set[k]).z)) // matches original
                        {
                            // The cell is neither a joker, nor a SAME cell equal to the common
                            // symbol, nor equal to the cell's fixed sprite index, so this anchor
                            // fails for this set.
                            break;
                        }

                        // Reaching the last pattern cell without a break means the whole set
                        // matched at this anchor.
                        if (k == set.Count - 1)
                        {
                            // Create the group
                            if (resultGroupsParam == null)
                            {
                                resultGroupsParam = new ResultItem();
                                resultGroupsParam.relatedItems = new ArrayList();
                            }
                            
                            // Cells already Visited by an earlier match or expansion are skipped,
                            // so overlapping matches share one node per cell.
                            int position_fillins = 0;
                            for (int l = 0; l < set.Count; l++)
                            {
                                if (currentBoard[i + X_RESULT_CENTER - (int)((Vector3)set[l]).y][j + Y_RESULT_CENTER - (int)((Vector3)set[l]).x].Visited){
                                   continue;
                                }
                                position_fillins++;
                                
                                ResultItem newResult = new ResultItem();
                                newResult.relatedItems = null;
                                newResult.currentItem = currentBoard[i + X_RESULT_CENTER - (int)((Vector3)set[l]).y][j + Y_RESULT_CENTER - (int)((Vector3)set[l]).x];
                                newResult.parentItem = resultGroupsParam;
                                newResult.currentItem.Visited = true;
                                resultGroupsParam.relatedItems.Add(newResult);
                            }
                            // A set is reported only if it supplied a new cell, which lets callers
                            // tell which patterns were consumed.
                            if (position_fillins > 0)
                                setsIndexes.Add(pair.Key);
                            // Runs over every node in the group, including nodes added by earlier
                            // matches. Crusher nodes may therefore be expanded again, with the
                            // Visited flags stopping duplicate children.
                            foreach (ResultItem rs in resultGroupsParam.relatedItems)
                            {
                                if (rs.currentItem.HasCrusherExtras())
                                {
                                    CheckCrusherExtras(currentBoard, rs);
                                }
                            }
                            hasFoundResult = true;
                                                         
                        }
                    }
                }

            }
        }
        return hasFoundResult;
    }

    

    /// <summary>
    /// Builds a result group from the given symbols without checking any pattern, then expands
    /// their crusher extras as CheckForResult does. Symbols already Visited are left out. It always
    /// returns true, even when every symbol was skipped.
    /// </summary>
    public bool CreateResult(SymbolController[] startSymbols, SymbolController[][] currentBoard, out ResultItem resultGroupsParam)
    {
               
        resultGroupsParam = new ResultItem();
        resultGroupsParam.relatedItems = new ArrayList();

        for (int i = 0; i < startSymbols.Length; i++){ 
            if(!startSymbols[i].Visited){
                ResultItem newResult = new ResultItem();
                newResult.relatedItems = null;
                newResult.currentItem = startSymbols[i];
                newResult.parentItem = resultGroupsParam;
                newResult.currentItem.Visited = true;
                resultGroupsParam.relatedItems.Add(newResult);
            }
        }

        // Expansion runs only after all start symbols are marked Visited, so a crush cannot add
        // one of them as a child of another.
        foreach (ResultItem rs in resultGroupsParam.relatedItems){
            
            if (rs.currentItem.HasCrusherExtras())
            {
                CheckCrusherExtras(currentBoard, rs);
            }
        }
        
        return true;
    }
}
