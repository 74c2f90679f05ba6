using System;

[Serializable]
public class UpgradesData
{
    protected UpgradeData[] powerUpsList;

    /// <summary>
    /// One flag per intro level, set once its free specials were given.
    /// </summary>
    protected bool[] addedBonusesFlags;

    public UpgradeData[] PowerUpsList
    {
        get { return powerUpsList; }
        set { powerUpsList = value; }
    }

    public bool[] AddedBonusesFlags
    {
        get { return addedBonusesFlags; }
        set { addedBonusesFlags = value; }
    }

    public UpgradeData this[int index]
    {
        get { return powerUpsList[index]; }
        set { powerUpsList[index] = value; }
    }
}
