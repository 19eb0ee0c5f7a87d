using System.Collections.Generic;

/// <summary>
/// The reward on a map level: the item ids it holds.
/// </summary>
public class GameDataMapReward : GameDataManager.IDataWrapper
{
    public class Reward
    {
        public List<int> Content = new List<int>();
    }

    public Reward mapReward = new Reward();
}
