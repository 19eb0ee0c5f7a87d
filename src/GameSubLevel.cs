/*
 * Per-level settings: target, limit and bonus tables edited in the inspector. The grid prefab and
 * dropping set are loaded by this object's name from the "Level/Grids/" and "Level/DroppingSet/"
 * folders.
 */
using UnityEngine;
using CitrusFramework;

public class GameSubLevel : MonoBehaviourEx
{
    public LevelTarget[] Targets;
    public LevelLimit[] Limits;
    public LevelBonus[] Bonus;

    public GameObject Level
    {
        get
        {
            // Each read of this property calls LoadPrefab again with the object's name appended to
            // the folder path.
            return GameAssetManager.LoadPrefab("Level/Grids/" + transform.name);
        }
    }

    public GameDroppingSet DroppingSet
    {
        get
        {
            // Reading this property calls GetComponent on the loaded prefab, so the prefab has to
            // carry a GameDroppingSet component.
            return GameAssetManager.LoadPrefab("Level/DroppingSet/" + transform.name).GetComponent<GameDroppingSet>();
        }
    }

    /// <summary>
    /// 目标
    /// </summary>
    [System.Serializable]
    public class LevelTarget
    {
        public GameMain.TargetType Type = GameMain.TargetType.None;
        public int Count;
        public int Id;
    }

    /// <summary>
    /// 限制
    /// </summary>
    [System.Serializable]
    public class LevelLimit
    {
        public GameMain.LimitType Type = GameMain.LimitType.None;
        public int Count;
    }

    /// <summary>
    /// 奖励动画
    /// </summary>
    [System.Serializable]
    public class LevelBonus
    {
        /// <summary>
        /// 动画类型
        /// </summary>
        public GameMain.SubLevelBonusType Type = GameMain.SubLevelBonusType.None;

        public int Count;
    }
}
