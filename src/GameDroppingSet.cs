using UnityEngine;

/// <summary>
/// 左侧方块产生表
/// </summary>
public class GameDroppingSet : MonoBehaviourEx
{
    /// <summary>
    /// Weighted table of props used to create new blocks.
    /// </summary>
    public DropProp[] Drops;

    /// <summary>
    /// 表项
    /// </summary>
    [System.Serializable]
    public class DropProp
    {
        /// <summary>
        /// 对应方块
        /// </summary>
        public PuzzleNodeInstance.NodeInitProp Prop;

        /// <summary>
        /// 权重
        /// </summary>
        public float ForceWeight = 100;
    }
}
