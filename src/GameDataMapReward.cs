using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// The reward on a map level: the item ids it holds. A level's record is stored under the
/// game-data key mapreward&lt;level id&gt;, its "content" holding the item ids.
/// </summary>
public class GameDataMapReward : GameDataManager.IDataWrapper
{
    public class Reward
    {
        public List<int> Content = new List<int>();
    }

    public Reward mapReward = new Reward();

    /// <summary>
    /// The reward on a level, or null when the level has none.
    /// </summary>
    public static GameDataMapReward ForLevel(int levelId)
    {
        Dictionary<string, object> record;
        if (!GDEDataManager.Get("mapreward" + levelId, out record))
        {
            return null;
        }
        GameDataMapReward data = new GameDataMapReward();
        data.mapReward.Content = GameDataManager.ReadIntList(record, "content");
        return data;
    }
}
