using UnityEngine;

/// <summary>
/// The current user's saved level results.
/// </summary>
public class UserDataManager
{
    private static UserDataManager sSelf;

    public UserLevelData LevelDataSave = new UserLevelData();

    public static UserDataManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new UserDataManager();
            }
            return sSelf;
        }
    }
}

/// <summary>
/// Best stars and best score per level, kept in PlayerPrefs under the current user's id.
/// </summary>
public class UserLevelData
{
    public int GetLevelStarNum(int levelId)
    {
        return PlayerPrefs.GetInt(GetKey("LevelStar", levelId), 0);
    }

    /// <summary>
    /// Keeps the best star count of the level.
    /// </summary>
    public void SetLevelStarNum(int levelId, int star)
    {
        if (star > GetLevelStarNum(levelId))
        {
            PlayerPrefs.SetInt(GetKey("LevelStar", levelId), star);
        }
    }

    public int GetLevelScores(int levelId)
    {
        return PlayerPrefs.GetInt(GetKey("LevelScore", levelId), 0);
    }

    /// <summary>
    /// Keeps the best score of the level.
    /// </summary>
    public void SetLevelScores(int levelId, int score)
    {
        if (score > GetLevelScores(levelId))
        {
            PlayerPrefs.SetInt(GetKey("LevelScore", levelId), score);
        }
    }

    /// <summary>
    /// Stars of the levels after fromLevel up to and including toLevel: (0, 15) is levels 1 to 15.
    /// </summary>
    public int GetLevelStarCount(int fromLevel, int toLevel)
    {
        int count = 0;
        for (int id = fromLevel + 1; id <= toLevel; id++)
        {
            count += GetLevelStarNum(id);
        }
        return count;
    }

    private string GetKey(string name, int levelId)
    {
        return UserStatusManager.Instance.GetCurrentUserId() + "_" + name + "_" + levelId;
    }
}
