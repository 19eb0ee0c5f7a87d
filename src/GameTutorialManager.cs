using System.Collections.Generic;

/// <summary>
/// Whether a tutorial is running now (the tutorial sets and clears it), and the tutorials of the
/// game data.
/// </summary>
public class GameTutorialManager : GameDataManager
{
    private static GameTutorialManager mInstance;

    public bool RunTutorial;

    /// <summary>
    /// The steps of each tutorial in id order, under "level_type"; read on first use after the game
    /// data is loaded.
    /// </summary>
    private Dictionary<string, List<GameDataTutorial.TutorialStep>> mTutorials = new Dictionary<string, List<GameDataTutorial.TutorialStep>>();

    public static GameTutorialManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameTutorialManager();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// The steps of the tutorial that the data gives for this level and this type (the moment it
    /// starts at), or null when there is none.
    /// </summary>
    public List<GameDataTutorial.TutorialStep> GetTutorial(int levelId, int type)
    {
        if (mTutorials.Count == 0)
        {
            Dictionary<int, Dictionary<string, object>> records = LoadSchema("Tutorial");
            List<int> ids = new List<int>(records.Keys);
            ids.Sort();
            foreach (int id in ids)
            {
                string key = ReadInt(records[id], "level") + "_" + ReadInt(records[id], "type");
                if (!mTutorials.ContainsKey(key))
                {
                    mTutorials.Add(key, new List<GameDataTutorial.TutorialStep>());
                }
                mTutorials[key].Add(new GameDataTutorial.TutorialStep(records[id]));
            }
        }
        List<GameDataTutorial.TutorialStep> steps;
        mTutorials.TryGetValue(levelId + "_" + type, out steps);
        return steps;
    }
}
