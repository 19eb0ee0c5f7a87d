using System.Collections.Generic;

/// <summary>
/// The news notices by id, from 1.
/// </summary>
public class GameNoticeManager : GameDataManager
{
    private static GameNoticeManager mInstance;

    public Dictionary<int, GameDataManager.IDataWrapper> NoticeDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameNoticeManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.NoticeDic.Count == 0)
            {
                mInstance = new GameNoticeManager();
            }
            return mInstance;
        }
    }

    GameNoticeManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Notice"))
        {
            NoticeDic.Add(pair.Key, new GameDataNotice(pair.Value));
        }
    }
}

/// <summary>
/// One notice: title and text.
/// </summary>
public class GameDataNotice : GameDataManager.IDataWrapper
{
    public string Name;
    public string Desc;

    public GameDataNotice(Dictionary<string, object> data)
    {
        Name = GameDataManager.ReadString(data, "name");
        Desc = GameDataManager.ReadString(data, "desc");
    }
}
