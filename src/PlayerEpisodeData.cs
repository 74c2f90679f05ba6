/*
 * The player's record of one episode: a lock flag that starts true and the records of its levels.
 */
using System;

[Serializable]
public class PlayerEpisodeData
{
    protected int id;

    protected bool isLocked = true;

    /// <summary>
    /// Null until assigned through Levels, since the constructor sets only the id.
    /// </summary>
    protected PlayerLevelData[] levels;

    public PlayerEpisodeData(int id)
    {
        this.id = id;
    }

    public bool IsLocked
    {
        get { return isLocked; }
        set { isLocked = value; }
    }

    public PlayerLevelData[] Levels
    {
        get { return levels; }
        set { levels = value; }
    }
}
