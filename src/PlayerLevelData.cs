using System;

/// <summary>
/// The player's record of one level: open or locked, best stars and best score.
/// </summary>
[Serializable]
public class PlayerLevelData
{
    protected int id;

    protected bool isLocked = true;

    protected short stars;

    protected float topScore;

    public PlayerLevelData(int id)
    {
        this.id = id;
    }

    public bool IsLocked
    {
        get { return isLocked; }
        set { isLocked = value; }
    }

    public short Stars
    {
        get { return stars; }
        set { stars = value; }
    }

    public float TopScore
    {
        get { return topScore; }
        set { topScore = value; }
    }
}
