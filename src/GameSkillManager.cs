using System.Collections.Generic;

/// <summary>
/// The skills and the ally characters by id.
/// </summary>
public class GameSkillManager : GameDataManager
{
    private static GameSkillManager mInstance;

    private Dictionary<int, GameDataManager.IDataWrapper> mSkillDic = new Dictionary<int, GameDataManager.IDataWrapper>();
    private Dictionary<int, GameDataManager.IDataWrapper> mAllyDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameSkillManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.mAllyDic.Count == 0)
            {
                mInstance = new GameSkillManager();
            }
            return mInstance;
        }
    }

    GameSkillManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Skill"))
        {
            mSkillDic.Add(pair.Key, new GameDataSkill(pair.Value));
        }
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("CharacterAlly"))
        {
            mAllyDic.Add(pair.Key, new GameDataCharacterAlly(pair.Value));
        }
    }

    public GameDataSkill LoadSkill(int id)
    {
        return mSkillDic[id] as GameDataSkill;
    }

    public GameDataCharacterAlly LoadAlly(int id)
    {
        return mAllyDic[id] as GameDataCharacterAlly;
    }

    /// <summary>
    /// The name of the pooled object that shows the character.
    /// </summary>
    public string GetCharPrefabNameById(int id)
    {
        return LoadAlly(id).Prefab;
    }
}

/// <summary>
/// One skill.
/// </summary>
public class GameDataSkill : GameDataManager.IDataWrapper
{
    public string Desc;

    public GameDataSkill(Dictionary<string, object> data)
    {
        Desc = GameDataManager.ReadString(data, "desc");
    }
}

/// <summary>
/// One ally character: its name, icon and prefab, the element bits it gains energy from, and the
/// item ids of its pieces.
/// </summary>
public class GameDataCharacterAlly : GameDataManager.IDataWrapper
{
    public string Name;
    public string Icon;
    public string Prefab;
    public int EnergyFrom;
    public List<int> PieceId;

    public GameDataCharacterAlly(Dictionary<string, object> data)
    {
        Name = GameDataManager.ReadString(data, "name");
        Icon = GameDataManager.ReadString(data, "icon");
        Prefab = GameDataManager.ReadString(data, "prefab");
        EnergyFrom = GameDataManager.ReadInt(data, "energyFrom");
        PieceId = GameDataManager.ReadIntList(data, "pieceId");
    }
}
