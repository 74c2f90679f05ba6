using System;
using UnityEngine;

/// <summary>
/// One level's settings, an asset loaded from Resources/Levels/level_{Id}.
/// </summary>
public class LevelData : ScriptableObject
{
    [SerializeField] private int id;
    [SerializeField] private short noRows;
    [SerializeField] private short noCols;
    [SerializeField] private int maxMoves;
    /// <summary>
    /// Patterns to clear before the level is won.
    /// </summary>
    [SerializeField] private int noSequences;
    /// <summary>
    /// Target panels shown at once, at most the scene's three.
    /// </summary>
    [SerializeField] private int noResultsSets = 1;
    [SerializeField] private short maxSpritesCount;
    /// <summary>
    /// Scores for one, two and three stars; empty uses DataManager's formula. On a bonus level
    /// each entry is the most moves used for that many stars.
    /// </summary>
    [SerializeField] private float[] starTiers;
    [SerializeField] private GameLogic.ResultType[] resultsArray;
    [SerializeField] private LvlSpecificItem[] specificItems;
    [SerializeField] private int maxUseSymbolSprites;
    [SerializeField] private float useSymbolSpriteChance;
    [SerializeField] private float crusherExtraChance;
    [SerializeField] private int maxNoCrushers;
    [SerializeField] private int maxNoLocks;
    [SerializeField] private float lockChance;
    [SerializeField] private bool isSpecialBonus;
    [SerializeField] private BonusLvlVector[] specialLevelStart;
    [SerializeField] private BonusLvlVector[] specialLevelEnd;

    public int Id { get { return id; } }
    public short NoRows { get { return noRows; } }
    public short NoCols { get { return noCols; } }
    public int MaxMoves { get { return maxMoves; } }
    public int NoSequences { get { return noSequences; } }
    public int NoResultsSets { get { return noResultsSets; } }
    public short MaxSpritesCount { get { return maxSpritesCount; } }
    public float[] StarTiers { get { return starTiers; } }
    public GameLogic.ResultType[] ResultsArray { get { return resultsArray; } }
    public LvlSpecificItem[] SpecificItems { get { return specificItems; } }
    public int MaxUseSymbolSprites { get { return maxUseSymbolSprites; } }
    public float UseSymbolSpriteChance { get { return useSymbolSpriteChance; } }
    public float CrusherExtraChance { get { return crusherExtraChance; } }
    public int MaxNoCrushers { get { return maxNoCrushers; } }
    public int MaxNoLocks { get { return maxNoLocks; } }
    public float LockChance { get { return lockChance; } }
    public bool IsSpecialBonus { get { return isSpecialBonus; } }
    /// <summary>
    /// Bonus levels only: the start and end layouts, one BonusLvlVector per row.
    /// </summary>
    public BonusLvlVector[] SpecialLevelStart { get { return specialLevelStart; } }
    public BonusLvlVector[] SpecialLevelEnd { get { return specialLevelEnd; } }
}

/// <summary>
/// A fixed symbol for one cell of a target pattern, by its column and row offset in the 3x3 shape.
/// </summary>
[Serializable]
public class LvlSpecificItem
{
    public int symbolIndex;
    public int symbolRow;
    public int symbolCol;
}
