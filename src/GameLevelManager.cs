using System.Collections.Generic;
using UnityEngine;
using CitrusFramework;
using GameDataEditor;

/// <summary>
/// The stars a chapter (world) asks for to open its hidden level.
/// </summary>
public class GameDataDeblocking : GameDataManager.IDataWrapper
{
    public int UnlockLevelStars;

    public GameDataDeblocking(Dictionary<string, object> data)
    {
        UnlockLevelStars = GameDataManager.ReadInt(data, "unlockLevelStars");
    }
}

/// <summary>
/// Flags that travel between the menu and the puzzle scene, and the level files: how many levels
/// there are, how they group into worlds and planets, and the data of one level.
/// </summary>
public class GameLevelManager
{
    // Levels in one world (chapter).
    const int LevelsPerWorld = 15;
    // Worlds shown on one planet of the map.
    const int WorldsPerPlanet = 3;
    // Levels that make up the tutorial.
    const int TutorLevelCount = 3;
    // First id of the sunflower event levels.
    const int SpecialLevelStart = 11001;

    private static GameLevelManager mInstance;

    public bool IsSpecialLevel;
    public bool IsInEvent;
    public bool IsInWeekEnd;
    public bool HaveSeenFBConnect;
    public bool GoToNextLevel;
    public bool ShowPopup;
    public bool FreeHammer;
    public bool bBoosted;
    public bool HaveUseSkin;
    public bool HaveBanner;
    public int EventLeftDays;
    public List<int> GoLevelItems = new List<int>();

    private int mLevelCount = -1;

    public static GameLevelManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameLevelManager();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Loads a level. Each level is a JSON text asset at Resources/Levels/level_&lt;id&gt;
    /// (Assets/Resources/Levels/level_&lt;id&gt;.json), in the format read by LevelData.FromJson.
    /// </summary>
    public LevelData GetLevelData(int id)
    {
        TextAsset text = Resources.Load<TextAsset>("Levels/level_" + id);
        if (text == null)
        {
            GameDebug.LogError("No level file for level " + id);
            return null;
        }
        LevelData data = LevelData.FromJson(text.text);
        data.LevelId = id;
        return data;
    }

    /// <summary>
    /// The number of regular levels: level files with ids 1, 2, 3 … without a gap.
    /// </summary>
    public int GetLevelCount()
    {
        if (mLevelCount < 0)
        {
            mLevelCount = 0;
            while (mLevelCount + 1 < SpecialLevelStart && Resources.Load<TextAsset>("Levels/level_" + (mLevelCount + 1)) != null)
            {
                mLevelCount++;
            }
        }
        return mLevelCount;
    }

    public int GetTutorLevelCount()
    {
        return TutorLevelCount;
    }

    public int GetPlanetCount()
    {
        int worlds = (GetLevelCount() + LevelsPerWorld - 1) / LevelsPerWorld;
        return (worlds + WorldsPerPlanet - 1) / WorldsPerPlanet;
    }

    /// <summary>
    /// The number of the last world on a planet (worlds count from 1; planet -1 gives 0).
    /// </summary>
    public int MaxWorldOnPlanet(int planet)
    {
        return (planet + 1) * WorldsPerPlanet;
    }

    /// <summary>
    /// The planet (from 0) that a player who has cleared this many levels is on: the planet that
    /// holds the next level (45 cleared levels give planet 1).
    /// </summary>
    public int ChangeLevelToPlanet(int clearedLevel)
    {
        return clearedLevel / (LevelsPerWorld * WorldsPerPlanet);
    }

    /// <summary>
    /// The unlock record of a chapter (from 0), stored under the game-data key world&lt;id+1&gt;.
    /// </summary>
    public GameDataDeblocking GetDeblockingData(int id)
    {
        Dictionary<string, object> data;
        if (!GDEDataManager.Get("world" + (id + 1), out data))
        {
            data = new Dictionary<string, object>();
        }
        return new GameDataDeblocking(data);
    }
}
