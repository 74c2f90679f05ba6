/*
 * Holds the game's player progress, lives, free wheel spins and star scoring in one shared
 * DataManager, and saves PlayerData with BinaryFormatter to a file under
 * Application.persistentDataPath. Initialize has to run first: it sets the save path, reads any
 * existing file, builds the episode table, creates fresh data when nothing was read, loads level 0
 * and syncs store-backed extras. Play goes through PlayLevel, which loads a LevelData asset and
 * resets per-play counters. CompleteLevel then scores the level, unlocks the next one, saves and
 * may submit progress. Each change is saved through InvalidateData, which also raises a change
 * counter. readPlayerDataFromString compares that counter against a Base64 cloud copy to pick
 * which data wins, and PlayerDataBinder limits the types either read path may create.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Soomla.Store;

/// <summary>
/// The static field below creates the one shared instance and the constructor is private, so all
/// callers go through Instance; the object holds no player data until Initialize runs.
/// </summary>
public class DataManager
{
    /// <summary>
    /// Level count given to the only episode built in InitializeLvlData, so level ids run from 0 to
    /// 72 and each maps to a Levels/level_&lt;id&gt; resource.
    /// </summary>
    private const int MaxNoLevels = 73;

    /// <summary>
    /// File path
    /// </summary>
    private string fileKeyPath;

    /// <summary>
    /// Player data
    /// </summary>
    private PlayerData playerData;

    /// <summary>
    /// Lives cap: fresh saves start with this many, timed refills in CheckAddLives clamp to it, and
    /// RemoveLife starts the refill clock only when lives are at this value.
    /// </summary>
    private int maxLives = 5;

    private int maxWheelSpins = 1;

    /// <summary>
    /// Seconds needed to earn one life back; 1800 is 30 minutes.
    /// </summary>
    private int maxLivesCountDownSecs = 1800;

    /// <summary>
    /// Seconds between free wheel spins; 86400 is one day.
    /// </summary>
    private int wheelSpinsCountDownSecs = 86400;

    private EpisodeData currentEpisode;

    private LevelData currentLevel;

    private float currentScore;

    private int noSequences;

    /// <summary>
    /// Copied from the level by PlayLevel; CompleteLevel passes its value at that moment to
    /// CalcStarsBonusLevel as the score to rate on bonus levels.
    /// </summary>
    private int maxMoves;

    private EpisodeData[] episodes;

    private int lastLevelIndex;

    /// <summary>
    /// Cached copy of a PlayerPrefs value; 0 doubles as "not read yet", so the getter rereads
    /// PlayerPrefs while it stays 0.
    /// </summary>
    private int lastPlayedLevelIndex;

    private float lastLevelScore;

    private bool animateToLast = false;

    /// <summary>
    /// Reset to 0 on every PlayLevel; it adds to the move budget in both the fallback star formula
    /// and the bonus-level scoring.
    /// </summary>
    private int addedMoves;

    private bool initialized;

    #region accesors

    /// <summary>
    /// Gets the local changes counter.
    /// </summary>
    /// <value>The local changes counter.</value>
    public long LocalChangesCounter
    {
        get
        {
            // Reads through playerData, so it can only be used after Initialize has read or
            // created the data.
            return playerData.LocalChangesCounter;
        }
    }

    public int LocalPrefsCloudIndex
    {
        get
        {
            // Returns 0 when the key has never been written; MarkLocalChange raises this value and
            // ResetLocalChange clears it.
            return PlayerPrefs.GetInt("asd12e123123412341234fdasdfsadfasdgad", 0);
        }

        set
        {
            // PlayerPrefs.Save writes to disk at once instead of waiting for the app to quit.
            PlayerPrefs.SetInt("asd12e123123412341234fdasdfsadfasdgad", value);
            PlayerPrefs.Save();
        }
    }
    public bool Initialized{
        get{
            return initialized;
        }
    }

    public int MaxWheelSpinsCountDownSecs
    {
        get
        {
            return wheelSpinsCountDownSecs;
        }
        set
        {
            wheelSpinsCountDownSecs = value;
        }
    }

    /// <summary>
    /// The added moves based on remaining energy
    /// </summary>
    public int AddedMoves
    {
        get { return addedMoves; }
        set { addedMoves = value; }
    }

    public bool AnimateToLast
    {
        get { return animateToLast; }
        set { animateToLast = value; }
    }

    public float LastLevelScore
    {
        get { return lastLevelScore; }
    }

    public int LastPlayedLevelIndex
    {
        get
        {
            // Lazy read: a stored 0 and an unread value look alike, so for level 0 PlayerPrefs is
            // read on every get and returns the same 0.
            if (lastPlayedLevelIndex == 0)
            {
                lastPlayedLevelIndex = PlayerPrefs.GetInt("lastplayedlevelindex", 0);
            }

            return lastPlayedLevelIndex;
        }

        set
        {
            lastPlayedLevelIndex = value;
            // Writes through to PlayerPrefs and saves, so the value outlives the session; the
            // public PlayLevel sets it only when saveId is true.
            PlayerPrefs.SetInt("lastplayedlevelindex", value);
            PlayerPrefs.Save();
        }
    }

    public int LastLevelIndex
    {
        get { return lastLevelIndex; }
    }

    public int MaxMoves
    {
        get { return maxMoves; }
        set { maxMoves = value; }
    }

    public int MaxWheelSpins
    {
        get
        {
            return this.maxWheelSpins;
        }

        set
        {
            this.maxWheelSpins = value;
        }
    }

    public int NoSequences
    {
        get { return noSequences; }
        set { noSequences = value; }
    }

    public float CurrentScore
    {
        get { return currentScore; }
        set { currentScore = value; }
    }

    public int MaxLivesCountDownSecs
    {
        get
        {
            return this.maxLivesCountDownSecs;
        }

        set { maxLivesCountDownSecs = value; }
    }
    public int MaxLives
    {
        get
        {
            return this.maxLives;
        }        
    }
    public LevelData CurrentLevel
    {
        get { return currentLevel; }
        set { currentLevel = value; }
    }

    public EpisodeData CurrentEpisode
    {
        get { return currentEpisode; }
        set { currentEpisode = value; }
    }

    public PlayerData PlayerData
    {
        get
        {
            return playerData;
        }
    }

    public short Stars
    {
        get
        {
            // Looks up the stored best stars by the ids of the current episode and level, so a
            // level must have been started with PlayLevel and the ids must fit the PlayerData
            // arrays.
            return playerData.Episodes[CurrentEpisode.Id].Levels[CurrentLevel.Id].Stars;
        }
    }

    public short NoRows
    {
        get { return CurrentLevel.NoRows; }
    }
    public short NoCols
    {
        get { return CurrentLevel.NoCols; }
    }

    /// <summary>
    /// Created eagerly when the class is first used; since the constructor is empty, playerData and
    /// episodes stay null until Initialize.
    /// </summary>
    private static DataManager instance = new DataManager();

    public static DataManager Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    public float GetTotalLevelScore()
    {
        float totalScore = 0;
        // Walks every episode and level, locked ones included, adding each stored TopScore.
        for (int i = 0; i < playerData.Episodes.Length; i++)
        {

            foreach (var level in playerData.Episodes[i].Levels)
            {
                totalScore += level.TopScore;
            }
        }

        return totalScore;
    }

    private DataManager()
    {
    }

    /// <summary>
    /// calculate a rough approximation of level score
    /// </summary>
    /// <returns>score</returns>
    public float CalcCurrentLevelScore()
    {
        // The score gathered during play is returned unchanged; CompleteLevel feeds it to
        // CalcStars.
        return currentScore;
    }

    /// <summary>
    /// The Variables that define a mathematical equation which rougly tells how much are
    /// given as a final score.
    /// </summary>
    /// <param name="currentStartLevelData"></param>
    /// <param name="TopScore"></param>
    /// <param name="MinScore"></param>
    /// <param name="StartStar"></param>
    /// <param name="EndStar"></param>
    private void CalculateStarsVars(LevelData currentStartLevelData, out float TopScore, out float MinScore, out float StartStar, out float EndStar)
    {
        TopScore = currentStartLevelData.MaxMoves * 3 + this.AddedMoves;
        // Ratio is the larger board side divided by 3, e.g. 9 rows by 8 columns gives 3. Board and
        // crusher values come from currentLevel; CalcStars passes currentLevel as the parameter,
        // so both refer to one object.
        float ratioScore = currentLevel.NoRows < currentLevel.NoCols ? currentLevel.NoCols / 3f : currentLevel.NoRows / 3f;
        // Adds a crusher term of 0.15 * CrusherExtraChance * ratio * MaxNoCrushers * 10; with no
        // crusher chance the top stays at MaxMoves * 3 + AddedMoves.
        TopScore = TopScore + 0.15f * currentLevel.CrusherExtraChance * ratioScore * currentLevel.MaxNoCrushers * 10 ; // max score
        MinScore = currentStartLevelData.MaxMoves * 1; // min score
        StartStar = 0.0f;
        EndStar = 3f;
        
    }

    public short CalcStarsBonusLevel(float score)
    {
        // The move budget is base plus added moves, and used - score is compared against each
        // tier. Example: MaxMoves 20, AddedMoves 5, score 10 gives 15; with tiers {20, 15, 10}
        // checked from the last, 15 <= 10 fails and 15 <= 15 passes, giving 2 stars.
        int used = currentLevel.MaxMoves + this.AddedMoves;
        if (currentLevel.StarTiers != null)
        {
            // Scans from the last tier down, so the highest index whose limit is met wins; with no
            // tiers, or none met, it returns 0, which CompleteLevel raises to 1.
            for (int i = currentLevel.StarTiers.Length - 1; i >= 0; i--)
            {
                if ((used - score) <= currentLevel.StarTiers[i])
                {
                    return (short)(i + 1);
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// complete and compute best number of stars for level
    /// </summary>
    public short CalcStars(float score)
    {
        // Levels without StarTiers fall back to the formula; a non-empty tier array is used
        // directly.
        if (currentLevel.StarTiers == null || currentLevel.StarTiers.Length == 0)
        {
            float TopScore, MinScore, StartStar, EndStar;
            // old computations
            CalculateStarsVars(currentLevel, out TopScore, out MinScore, out StartStar, out EndStar);
            // Linear map of score from MinScore..TopScore onto 0..3. Example: MaxMoves 20,
            // AddedMoves 0, no crusher chance gives TopScore 60 and MinScore 20; score 40 gives 0
            // + 20 * 3 / 40 = 1.5, which lands in the 0.9 band and yields 1 star.
            float starValue = StartStar + (score - MinScore) * (EndStar - StartStar) / (TopScore - MinScore);
            short stars = 0;
            // In the example above, a score under 32 maps below 0.9 and gives 0 stars.
            if (starValue >= 3)
            {
                stars = 3;
            }
            else if (starValue >= 2)
            {
                stars = 2;
            }
            else if (starValue >= 0.9f)
            {
                stars = 1;
            }
            return stars;
        }
        else
        {
            // Tiers are score thresholds, one per star: with tiers {100, 200, 300}, score 250
            // fails 300, passes 200 and returns 2.
            for (int i = (currentLevel.StarTiers.Length - 1); i >= 0; i--)
            {
                if (score >= currentLevel.StarTiers[i])
                {
                    return (short)(i + 1);
                }
            }
            return 0;
        }
    }

    public void InvalidateData()
    {
        // The counter is raised before writing, so the saved file carries the new count that cloud
        // merging compares.
        this.MarkLocalChange();
        writeData(fileKeyPath);
    }

    private void UnlockNextLevel(out int nextEpisodeId, out int nextLevelId)
    {
        nextLevelId = 0;
        nextEpisodeId = 0;
        // Stays in the same episode while a later level exists, otherwise opens the next episode
        // and its first level. At the last level of the last episode nothing unlocks and both
        // outputs stay 0.
        if (currentLevel.Id + 1 < currentEpisode.LevelCount) // are more levels in the episode?
        {
            playerData.Episodes[currentEpisode.Id].Levels[currentLevel.Id + 1].IsLocked = false;
            nextLevelId = currentLevel.Id + 1;
            nextEpisodeId = currentEpisode.Id;
        }
        else if (currentEpisode.Id + 1 < playerData.Episodes.Length) // if are more episodes?
        {
            playerData.Episodes[currentEpisode.Id + 1].IsLocked = false;
            playerData.Episodes[currentEpisode.Id + 1].Levels[0].IsLocked = false;
            nextLevelId = 0;
            nextEpisodeId = currentEpisode.Id + 1;
        }
    }


    public void PlayNextLevel()
    {
        // Same boundary rules as UnlockNextLevel; after the last level of the last episode the
        // call does nothing and the current level stays loaded.
        if (currentLevel.Id + 1 < currentEpisode.LevelCount)
        {
            PlayLevel(currentEpisode.Id, currentLevel.Id + 1, true);
        }
        else if (currentEpisode.Id + 1 < playerData.Episodes.Length)
        {
            PlayLevel(currentEpisode.Id + 1, 0, true);
        }

    }

    public short CompleteLevel()
    {

        // Starts from the stored best, so replays never lower the saved star count.
        short stars = this.Stars;
        float finalscore = 0;
        short newstars = 0;
        if (currentLevel.IsSpecialBonus) // special bonus level
        {
            // Bonus levels score 25 points per move spent: with 20 level moves, 5 added and 10
            // left in MaxMoves, the score is (20 + 5 - 10) * 25 = 375. It overwrites currentScore,
            // so CurrentScore shows the bonus figure.
            finalscore = (currentLevel.MaxMoves + this.AddedMoves - this.MaxMoves) * 25;
            newstars = CalcStarsBonusLevel(this.MaxMoves);
            this.currentScore = finalscore;

        }
        else
        {
            finalscore = CalcCurrentLevelScore();
            newstars = CalcStars(finalscore);
        }
        if (newstars < 1) // if level was completed without any try always give one star
            newstars = 1;
        if (newstars > stars)
            stars = newstars;

        // Stars are written back only when higher than the stored value.
        if (this.Stars < stars)
        {
            playerData.Episodes[this.CurrentEpisode.Id].Levels[this.CurrentLevel.Id].Stars = stars;
        }

        // TopScore only ever rises.
        if (finalscore > playerData.Episodes[this.CurrentEpisode.Id].Levels[this.CurrentLevel.Id].TopScore)
        {
            playerData.Episodes[this.CurrentEpisode.Id].Levels[this.CurrentLevel.Id].TopScore = finalscore;
        }

        int nextEpisodeId = -1, nextLevelId = -1;
        // Runs after stars and score are stored and before InvalidateData, so one save captures
        // the result and the unlock together.
        UnlockNextLevel(out nextEpisodeId, out nextLevelId);
        this.InvalidateData();

        // Example: with furthest index 4, finishing level 4 gives nextLevelId 5, so the index
        // moves to 5 and the score is added. Replaying level 2 gives 3, which is not higher, so
        // the score is rebuilt from all top scores. After the last level nextLevelId is 0 and also
        // takes the rebuild path.
        if (lastLevelIndex < nextLevelId)
        {
            // there is a new level
            lastLevelIndex = nextLevelId;
            lastLevelScore += finalscore;
            AnimateToLast = true;
        }
        else
        {
            lastLevelScore = GetTotalLevelScore();
        }
        // Trigger a score submit only in the situation a level was beaten and only an existing user is beating at least one level.
        if (SPFacebook.instance.IsLoggedIn && SPFacebook.instance.userInfo != null && SPFacebook.instance.userInfo.CurrentLevelDataInfo != null)
        {
            // Neither submitted value drops below the cached CurrentLevelDataInfo values: each is
            // raised to the cached one if lower, and then both the cache and the submit get it.
            float totalScore = this.GetTotalLevelScore();
            // The cached progress is only ever raised, then submitted so friends see it.
            if (nextLevelId > SPFacebook.instance.userInfo.CurrentLevelDataInfo.CurrentLevel || totalScore > SPFacebook.instance.userInfo.CurrentLevelDataInfo.Score)
            {
                // update local variables before submit
                if (nextLevelId < SPFacebook.instance.userInfo.CurrentLevelDataInfo.CurrentLevel)
                {
                    nextLevelId = SPFacebook.instance.userInfo.CurrentLevelDataInfo.CurrentLevel;
                }
                if (totalScore < SPFacebook.instance.userInfo.CurrentLevelDataInfo.Score)
                {
                    totalScore = SPFacebook.instance.userInfo.CurrentLevelDataInfo.Score;
                }
                // update local memory
                SPFacebook.instance.userInfo.CurrentLevelDataInfo.CurrentLevel = nextLevelId;
                SPFacebook.instance.userInfo.CurrentLevelDataInfo.Score = totalScore;
                SPFacebook.instance.userInfo.SubmitNewLevel(nextLevelId, totalScore, false);
            }
        }
        else if (SPFacebook.instance.IsLoggedIn && SPFacebook.instance.userInfo != null)
        {
            // Without cached level info, the current progress is sent as it is.
            float totalScore = this.GetTotalLevelScore();
            SPFacebook.instance.userInfo.SubmitNewLevel(nextLevelId, totalScore, true); // second describe if will update main variable.
        }

        return stars;
    }

    public void LostLevel()
    {
    }

    public void PlayLevel(int episodeId, int levelId, bool saveId)
    {
        // episodeId picks the EpisodeData, but the asset is loaded by levelId alone as
        // Levels/level_<levelId>; an episode id out of range throws here, before anything is
        // unloaded.
        EpisodeData episode = episodes[ episodeId ];
        // Unloaded before the load, as loading the same level again gives the same asset.
        if (currentLevel != null)
            destroyLevel(currentLevel);
        // Resources.Load with an "as" cast gives null when the asset is missing or is not a
        // LevelData.
        LevelData levelData = loadLevel(levelId);

        if (saveId)
        {
            LastPlayedLevelIndex = levelId;
        }

        PlayLevel( episode, levelData);
    }
    private void PlayLevel( EpisodeData episode, LevelData level ) // level info
    {
        // Sets the current episode and level and resets per-play state: sequences and moves come
        // from the level, and added moves and score restart at 0.
        currentEpisode = episode;
        currentLevel = level;
        noSequences = currentLevel.NoSequences;
        maxMoves = currentLevel.MaxMoves;
        AddedMoves = 0;
        currentScore = 0f;
    }

    public void Initialize()
    {
        // Must be set before ResetPlayerData below, since its InvalidateData writes to this path.
        fileKeyPath = Application.persistentDataPath + "/info.dat";

        // On first launch there is no file, so playerData stays null and is created below.
        if (File.Exists(fileKeyPath))
            readData(fileKeyPath);

        // The episode table has to exist before ResetPlayerData, which sizes the player's episodes
        // and levels from it.
        InitializeLvlData();

        if (playerData == null)
        {
            ResetPlayerData();
        }
        // Loads level 0 so CurrentLevel and CurrentEpisode are set after startup; saveId false
        // leaves the last played level untouched.
        PlayLevel(0, 0, false);
        CheckExtras();
        initialized = true;
    }

    public void ResetPlayerData(){
        lastLevelIndex = 0;
        InitializePlayerLvlData();
        InitializeUpgradesData();
        InvalidateData();

    }

    public void CheckExtras()
    {
        // Rebuilds lastLevelIndex and lastLevelScore from the unlocked levels.
        SetPlayerLevelIndex();

        // Pro status only switches on here: a store balance above 0 for the pro package sets it,
        // and a true flag is left as it is.
        if (!playerData.HasPro)
        {
            playerData.HasPro = StoreInventory.GetItemBalance("pro_package") > 0;
        }

        // The Credits getter returns the store coin balance, which is copied into the serialized
        // credits field so the saved file matches the store.
        playerData.LocalCredits = playerData.Credits;
    }

    public String getPlayerDataToString()
    {
        try{
            // The stream is closed inside the using block, which MemoryStream.ToArray still
            // allows, so the bytes are read after disposal. Any failure returns null instead of a
            // string.
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();

            using (ms)
            {
                bf.Serialize(ms, playerData);
                ms.Close();
            }

            byte[] encodedBytes = ms.ToArray();
            return Convert.ToBase64String(encodedBytes);
        }catch (Exception){
            return null;
        }
    }

    public void readPlayerDataFromString(string data){
        
        MemoryStream ms = null ;
        try{
            // Decodes, deserializes through PlayerDataBinder and accepts only an exact PlayerData
            // object. Every exception is swallowed, so bad input leaves the local data as it was
            // unless the reset below has already run.
            byte[] encodedBytes = Convert.FromBase64String(data);

            ms = new MemoryStream(encodedBytes);

            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new PlayerDataBinder();
            object obj = bf.Deserialize(ms);

            if (typeof(PlayerData) == obj.GetType())
            {

                PlayerData cloudData = (PlayerData)obj;

                // The cloud copy's change count is read before any local reset so it can be
                // compared afterwards.
                long currentServerIndex = cloudData.LocalChangesCounter;
                // A cloud copy with a different LocalId belongs to another account, so local
                // progress is rebuilt from scratch. Both counters are zeroed afterwards because
                // ResetPlayerData raised them through InvalidateData. A null local id skips this.
                if (playerData.LocalId != null && playerData.LocalId != cloudData.LocalId)
                {
                    ResetPlayerData();
                    playerData.LocalChangesCounter = 0;
                    DataManager.Instance.LocalPrefsCloudIndex = 0;
                }

                // The copy with more recorded changes wins: cloud 7 against local 3 replaces local
                // data, while cloud 3 against local 7 keeps it. After a reset the local count is
                // 0, so any cloud copy with changes replaces it.
                if (currentServerIndex > playerData.LocalChangesCounter)
                {

                    // The level index is taken from the cloud episodes before playerData is
                    // swapped.
                    int li = GetPlayerLevelIndex(cloudData.Episodes);
                    this.LastPlayedLevelIndex = li;
                    this.lastLevelIndex = li;

                    playerData = cloudData;
                    // Setting Credits moves the store coin balance to the credits value the cloud
                    // copy saved; CheckExtras then copies the store balance back into the field.
                    playerData.Credits = cloudData.LocalCredits;

                    CheckExtras();

                    // The id is stamped before writing, so the file records the FB.UserId value
                    // that the LocalId test above compares.
                    Instance.PlayerData.LocalId = FB.UserId;
                    writeData(fileKeyPath);
                }

                // Runs whether or not the cloud copy was taken, clearing the PlayerPrefs change
                // count.
                this.ResetLocalChange();
            }
        }catch(Exception){
        }finally{
            if (ms != null)
            {
                ms.Close();
            }
        }
    }

    private void writeData(string path)
    {
        // FileMode.Create replaces any existing file, so each save writes the whole PlayerData
        // anew.
        using (FileStream stream = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
        {
            BinaryFormatter bf = new BinaryFormatter();

            bf.Serialize(stream, playerData);
            stream.Close();
        }
    }

    /// <summary>
    /// Only type-load, serialization and argument errors are logged, and binder rejections arrive
    /// as SerializationException. On those, or when the object is not exactly PlayerData,
    /// playerData keeps its previous value; on startup that is null, so Initialize creates fresh
    /// data.
    /// </summary>
    private void readData(string path)
    {
        using (FileStream stream = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new PlayerDataBinder();

                object obj = bf.Deserialize(stream);

                if (typeof(PlayerData) == obj.GetType())
                {
                    playerData = (PlayerData) obj;
                }
            }
            catch (TypeLoadException e)
            {
                Debug.LogError(e.StackTrace);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                Debug.LogError(e.StackTrace);
            }
            catch (ArgumentException e)
            {
                Debug.LogError(e.StackTrace);
            }
            finally
            {
                stream.Close();
            }
        }
    }

    public bool CheckAddLives(out int timePassed, out int timeTillNextLife, out bool hasMaxLives)
    {
        // Lives are kept in the PowerUpsList slot indexed by UpgradeType.Lives.
        int curLiveCount = playerData.UpgradesData.PowerUpsList[(int) UpgradeType.Lives].Amount;
        if (curLiveCount < maxLives)
        {
            timeTillNextLife = 0;
            hasMaxLives = false;
            int currentTime = this.GetCurrentTime();

            timePassed = currentTime - Instance.PlayerData.LostLiveTime;

            // Example with 1800-second refills: 4000 seconds passed gives 4000 % 1800 = 400
            // seconds toward the next life and 1400 seconds to wait.
            int secondsTowardNextLife = (int) Mathf.Floor(timePassed%maxLivesCountDownSecs);


            timeTillNextLife = maxLivesCountDownSecs - secondsTowardNextLife;


            // Once more than one interval has passed, whole intervals become lives, e.g. 4000 /
            // 1800 = 2. The clock is set to now minus 400, so the partial 400 seconds carry into
            // the next countdown.
            if (timePassed > Instance.MaxLivesCountDownSecs)
            {
                //Calculate
                int livesToAdd = (int) Mathf.Floor(timePassed/maxLivesCountDownSecs);
                instance.playerData.LostLiveTime = this.GetCurrentTime() - secondsTowardNextLife;
                instance.playerData.UpgradesData.PowerUpsList[(int) UpgradeType.Lives].Amount += livesToAdd;
                // Clamped to the cap, with hasMaxLives reporting the full state; the method
                // returns true only when lives were added and saved.
                if (instance.playerData.UpgradesData.PowerUpsList[(int) UpgradeType.Lives].Amount >= maxLives)
                {
                    hasMaxLives = true;
                    instance.playerData.UpgradesData.PowerUpsList[(int) UpgradeType.Lives].Amount = maxLives;
                }
                
                InvalidateData();
                return true;
            }
        }
        else
        {
            // At or above the cap no timer runs and the outputs report full lives.
            hasMaxLives = true;
            timePassed = 0;
            timeTillNextLife = 0;
        }

        return false;
    }

    public bool CheckAddWheelSpin(out int timePassed, out int timeRemaining, out bool hasMaxSpins)
    {
        int currentTime = GetCurrentTime();
        // Measured from LastWheelTime, which is set when the save is created and each time a free
        // spin is granted.
        timePassed = currentTime - this.GetLastWheelTime();
        timeRemaining = 0;
        if (playerData.UpgradesData.PowerUpsList[(int)UpgradeType.WheelSpin].Amount < maxWheelSpins)
        {
            hasMaxSpins = false;
            // More than MaxWheelSpinsCountDownSecs (a day by default) since the last grant gives
            // exactly one spin and restarts the clock at now, so missed days do not stack.
            if (timePassed > Instance.MaxWheelSpinsCountDownSecs)
            {
                int free_spins = 1;

                SetLastWheelTime( currentTime ); 

                instance.playerData.UpgradesData.PowerUpsList[(int)UpgradeType.WheelSpin].Amount += free_spins;
                // Clamped to maxWheelSpins; hasMaxSpins becomes true only when the new amount
                // equals the cap.
                if (instance.playerData.UpgradesData.PowerUpsList[(int)UpgradeType.WheelSpin].Amount > maxWheelSpins)
                {
                    instance.playerData.UpgradesData.PowerUpsList[(int)UpgradeType.WheelSpin].Amount = maxWheelSpins;
                }
                else if (instance.playerData.UpgradesData.PowerUpsList[(int)UpgradeType.WheelSpin].Amount == maxWheelSpins)
                {
                    hasMaxSpins = true;
                }

                InvalidateData();
                return true;
            }
            else
            {
                timeRemaining = timePassed;
            }
        }
        else
        {
            hasMaxSpins = true;
            timePassed = 0;
        }

        return false;
    }

    public int GetCurrentTime()
    {
        // Whole seconds since the Unix epoch, taken from UTC now; all life and spin timestamps use
        // this scale.
        TimeSpan diff = DateTime.UtcNow - (new DateTime(1970, 1, 1));
        return (int) diff.TotalSeconds;
    }

    public void RemoveLife()
    {
        // Only the first life lost from a full stock starts the refill clock; further losses keep
        // the running timer.
        if (instance.playerData.UpgradesData.PowerUpsList[(int) UpgradeType.Lives].Amount == maxLives)
        {
            playerData.LostLiveTime = this.GetCurrentTime();
        }
        playerData.UpgradesData.PowerUpsList[(int) UpgradeType.Lives].Amount--;
        InvalidateData();
    }

    public void AddLife()
    {
        // Adds a life without checking the cap, then saves.
        instance.playerData.UpgradesData.PowerUpsList[(int)UpgradeType.Lives].Amount++;
        Instance.InvalidateData();
    }

    private void InitializeUpgradesData()
    {
        // Eight slots, indexed by the UpgradeType values used below; lives start at maxLives,
        // wheel spins at 1 and the others at 0. Must run after InitializePlayerLvlData, which
        // creates the playerData written here.
        UpgradesData upgradesData = new UpgradesData();
        upgradesData.PowerUpsList = new UpgradeData[8];
        playerData.UpgradesData = upgradesData;
        // Both timers start now, so the first free spin comes one interval after the save is
        // created.
        playerData.LostLiveTime = this.GetCurrentTime();
        this.SetLastWheelTime( GetCurrentTime() );

        playerData.UpgradesData.AddedBonusesFlags = new bool[7];

        playerData.UpgradesData.PowerUpsList[(int)UpgradeType.Muffin] = new UpgradeData((int)UpgradeType.Muffin, 0, 9);
        playerData.UpgradesData.PowerUpsList[(int)UpgradeType.Pie] = new UpgradeData((int)UpgradeType.Pie, 0, 11);
        playerData.UpgradesData.PowerUpsList[(int)UpgradeType.Bubble] = new UpgradeData((int)UpgradeType.Bubble, 0, 8);
        playerData.UpgradesData.PowerUpsList[(int)UpgradeType.FreeCandy] = new UpgradeData((int)UpgradeType.FreeCandy, 0, 3);
        playerData.UpgradesData.PowerUpsList[(int)UpgradeType.Moves] = new UpgradeData((int)UpgradeType.Moves, 0, 5);
        playerData.UpgradesData.PowerUpsList[(int)UpgradeType.Repick] = new UpgradeData((int)UpgradeType.Repick, 0, 8);
        playerData.UpgradesData.PowerUpsList[(int)UpgradeType.Lives] = new UpgradeData((int)UpgradeType.Lives, maxLives, 12); 
        playerData.UpgradesData.PowerUpsList[(int)UpgradeType.WheelSpin] = new UpgradeData((int)UpgradeType.WheelSpin, 1, 10);
    }

    public void SetPlayerLevelIndex()
    {
        // Walks levels in order and stops at the first locked one: with levels 0 to 4 unlocked and
        // 5 locked, the index ends at 4 and the score sums the top scores of levels 0 to 4.
        lastLevelScore = 0;
        lastLevelIndex = 0;
        for (int i = 0; i < episodes.Length; i++)
        {
            // Loop bounds come from the episode table while values come from playerData, so the
            // two need matching level counts, as InitializePlayerLvlData sets up.
            for (int j = 0; j < episodes[i].LevelCount; j++)
            {
                if (!playerData.Episodes[i].Levels[j].IsLocked)
                {
                    lastLevelIndex = j;
                    lastLevelScore += playerData.Episodes[i].Levels[j].TopScore;
                }
                else
                {
                    return;
                }
            }
        }
    }
    public int GetPlayerLevelIndex(PlayerEpisodeData[] eps)
    {
        // Same walk as SetPlayerLevelIndex over a given array, without touching state; used to
        // read cloud data's level index before it replaces the local copy.
        int lastLevelIndex = 0;
        for (int i = 0; i < eps.Length; i++)
        {
            for (int j = 0; j < eps[i].Levels.Length; j++)
            {
                if (!eps[i].Levels[j].IsLocked)
                {
                    lastLevelIndex = j;
                }
                else
                {
                    return lastLevelIndex;
                }
            }
        }
        return lastLevelIndex;
    }
    private void InitializePlayerLvlData()
    {
        // The object initializer calls the Credits setter, so creating fresh data also moves the
        // store coin balance to 50 by giving or taking the difference.
        playerData = new PlayerData {LocalId = null, Credits = 50, LastWheelTime = 0};
        playerData.Episodes = new PlayerEpisodeData[episodes.Length];

        for (int i = 0; i < episodes.Length; i++)
        {
            PlayerEpisodeData episodeData = new PlayerEpisodeData(0);
            episodeData.Levels = new PlayerLevelData[episodes[i].LevelCount];
            // Episodes all start unlocked and only level 0 of episode 0 is open, so progress is
            // gated by level locks.
            episodeData.IsLocked = false;


            for (int j = 0; j < episodes[i].LevelCount; j++)
            {
                PlayerLevelData lvlData = new PlayerLevelData(j);

                if (i == 0 && j == 0)
                {
                    lvlData.IsLocked = false;
                }
                else
                {
                    lvlData.IsLocked = true;
                }

                episodeData.Levels[j] = lvlData;
            }

            playerData.Episodes[i] = episodeData;
        }

    }

    public void MakePro()
    {
        playerData.HasPro = true;
        InvalidateData();
    }

    public bool HasPro()
    {
        return playerData.HasPro;
    }

    
    private void InitializeLvlData()
    { 
        // One episode, id 0, unlocked, starting at index 0 with MaxNoLevels levels.
        episodes = new EpisodeData[1];


        episodes[0] = new EpisodeData(0, false, 0, MaxNoLevels);

        Array values = Enum.GetValues(typeof (GameLogic.ResultType));
        ArrayList list = new ArrayList();
        list.AddRange(values);
    }


    public LevelData loadLevel(int id)
    {
        return Resources.Load("Levels/level_" + id) as LevelData;
    }

    public void destroyLevel(LevelData levelData)
    {
        // currentLevel is cleared so no stale reference remains, and UnloadUnusedAssets then frees
        // whatever the level left unreferenced.
        Resources.UnloadAsset(levelData);
        currentLevel = null;
        Resources.UnloadUnusedAssets ();
    }

    public int GetLastWheelTime()
    {
        return this.playerData.LastWheelTime;
    }

    public void SetLastWheelTime(int value)
    {
        this.playerData.LastWheelTime = value;
    }

    #region flags

    public static bool HasNotificationFlag()
    {
        // Defaults to on when never set; the rate flag below defaults to off.
        return PlayerPrefs.GetInt("hasnotification", 1) == 1;
    }

    public static void SetNotificationFlag(bool hasNotification)
    {
        PlayerPrefs.SetInt("hasnotification", hasNotification ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool HasRateFlag()
    {
        return PlayerPrefs.GetInt("hasRated", 0) == 1;
    }

    public static void SetRateFlag(bool hasrated)
    {
        PlayerPrefs.SetInt("hasRated", hasrated ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool HasSeenProFlag()
    {
        // Same 1/0 encoding as the other flags, under a fixed key.
        return (PlayerPrefs.GetInt("awdafgasxzvxnbcvnmvbmnmnn1234 aszx", 0) == 1);
    }

    public static void SetSeenProFlag(bool hasflag)
    {
        PlayerPrefs.SetInt("awdafgasxzvxnbcvnmvbmnmnn1234 aszx", hasflag ? 1 : 0);
        PlayerPrefs.Save();
    }
    
    public void MarkLocalChange()
    {
        // Raises both the serialized counter, which cloud merging compares, and the PlayerPrefs
        // count, which only ResetLocalChange clears.
        playerData.LocalChangesCounter++;
        this.LocalPrefsCloudIndex++;
    }

    public void ResetLocalChange()
    {
        this.LocalPrefsCloudIndex = 0;
    }

    #endregion flags
}

/// <summary>
/// Static description of an episode (id, first level index, level count, lock flag); the player's
/// own lock state is kept separately in PlayerEpisodeData.
/// </summary>
public class EpisodeData
{
    private int id;

    private int startLevelIndex;

    private int levelCount;

    private bool isLocked = true;

    /// <summary>
    /// Chains to the two-argument constructor for id and lock, then sets the level range.
    /// </summary>
    public EpisodeData(int id, bool isLocked, int startLevelIndex, int noLevels ) : this(id, isLocked)
    {
        this.startLevelIndex = startLevelIndex;
        LevelCount = noLevels;
    }
    public EpisodeData(int id, bool isLocked )
    {
        this.id = id;
        this.isLocked = isLocked;
    }

    public bool IsLocked
    {
        get
        {
            return isLocked;
        }

        set
        {
            isLocked = value;
        }
    }

    public int LevelCount
    {
        get { return levelCount; }
        set { levelCount = value; }
    }

    public int StartLevelIndex
    {
        get { return startLevelIndex; }
        set { startLevelIndex = value; }
    }

    public int Id
    {
        get { return id; }
        set { id = value; }
    }
}

/// <summary>
/// The whole save: writeData writes it, getPlayerDataToString sends it as Base64, and both read
/// paths restore it through PlayerDataBinder. Fields marked OptionalField may be missing from older
/// saves and then keep their defaults, such as 0 for the change counter.
/// </summary>
[Serializable]
public class PlayerData
{
    [OptionalField]
    protected string localId;

    protected UpgradesData upgradesData;
    
    protected PlayerEpisodeData[] episodes;

    protected int credits;

    [OptionalField]
    protected int lostLiveTime;

    [OptionalField]
    protected int lastWheelTime;

    [OptionalField]
    protected bool hasPro;

    [OptionalField]
    protected long localChangesCounter;

    [OptionalField]
    protected bool hasPromoOffered;

    public PlayerData()
    {
    }

    public bool HasPromoOffered
    {
        get
        {
            return hasPromoOffered;
        }
        set
        {
            hasPromoOffered = value;
        }
    }

    public string LocalId
    {
        get
        {
            return localId;
        }

        set
        {
            localId = value;
        }
    }

    public long LocalChangesCounter
    {
        get
        {
            return localChangesCounter;
        }

        set
        {
            localChangesCounter = value;
        }
    }

    public bool HasPro
    {
        get
        {
            return hasPro;
        }

        set
        {
            hasPro = value;
        }
    }

	public int LastWheelTime {
		get {
			return lastWheelTime;
		}

		set {
			lastWheelTime = value;
		}
	}

	public int LostLiveTime {
		get {
			return lostLiveTime;
		}

		set {
			lostLiveTime = value;
		}
	}

	/// <summary>
	/// Raw access to the serialized credits field with no store call; readPlayerDataFromString
	/// reads it from cloud data and CheckExtras writes it.
	/// </summary>
	public int LocalCredits {
		get {
			return credits;
		}
		
		set {
            credits = value;
		}
	}
    public int Credits {
        get {
            // Reading returns the live store balance, not the saved field.
            return StoreInventory.GetItemBalance("currency_coins");
        }
        
        set {
            credits = value;
            
            // Stores the value, then moves the store balance to match: a balance of 30 set to 50
            // gives 20 coins, set to 10 takes 20, and an equal value does nothing.
            int difference = value - StoreInventory.GetItemBalance("currency_coins");

            if (difference > 0)
            {
                StoreInventory.GiveItem("currency_coins", difference);

            }
            else if (difference < 0)
            {
                StoreInventory.TakeItem("currency_coins", -1 * difference);
            }
        }
    }
    public UpgradesData UpgradesData
    {
        get
        {
            return upgradesData;
        }

        set
        {
            upgradesData = value;
        }
    }

	    
    public PlayerEpisodeData[] Episodes
    {
        get
        {
            return episodes;
        }

        set
        {
            episodes = value;
        }
    }
}

/// <summary>
/// Serializable wrapper whose indexer reads and writes the vector array directly; the array has to
/// be assigned before indexing.
/// </summary>
[Serializable]
public class BonusLvlVector
{
    public int[] vector;

    public BonusLvlVector()
    {
        
    }

    public int this[int i]   // Indexer declaration
    {
        get
        {
            return vector[i];
        }
        set
        {
            vector[i] = value;
        }
    }
}

/// <summary>
/// Restricts deserialized save data to types of the game itself and to the plain value
/// and collection types of the core library.
/// </summary>
public sealed class PlayerDataBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // The assembly's simple name is checked before Type.GetType, so only mscorlib or the
        // assembly holding PlayerData is ever resolved by name.
        string name = new AssemblyName(assemblyName).Name;
        if (name != "mscorlib" && name != typeof(PlayerData).Assembly.GetName().Name)
        {
            throw new SerializationException("Unexpected type in player data: " + typeName);
        }

        // throwOnError true makes an unknown type name throw instead of returning null.
        Type type = Type.GetType(typeName + ", " + assemblyName, true);
        if (!IsAllowedType(type))
        {
            throw new SerializationException("Unexpected type in player data: " + typeName);
        }

        return type;
    }

    private static bool IsAllowedType(Type type)
    {
        // Arrays are judged by their element type, e.g. PlayerLevelData[] passes because its
        // element is a game type.
        if (type.IsArray)
        {
            return IsAllowedType(type.GetElementType());
        }

        // Generic types need every type argument allowed before the generic type itself is checked
        // below: List<PlayerLevelData> passes, while a dictionary whose value type is System.Type
        // fails on that argument.
        if (type.IsGenericType)
        {
            foreach (Type argument in type.GetGenericArguments())
            {
                if (!IsAllowedType(argument))
                {
                    return false;
                }
            }
        }

        if (type.Assembly == typeof(PlayerData).Assembly)
        {
            return true;
        }

        // Plain value types, enums, strings and Nullable<T>, whose argument was already checked
        // above.
        if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
            || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
            || Nullable.GetUnderlyingType(type) != null)
        {
            return true;
        }

        // Any other core type passes only if it is in a standard collection namespace.
        return type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections";
    }
}
