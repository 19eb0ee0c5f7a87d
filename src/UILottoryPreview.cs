using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows what the claw lottery can give: the first item of each prize, one per child of the grid.
/// </summary>
public class UILottoryPreview : UIMoveAnimationView
{
    public Transform rewardGrid;

    public override void Show()
    {
        List<int> items = new List<int>();
        foreach (GameDataManager.IDataWrapper data in GameLottoryManager.Instance.LottoryDic.Values)
        {
            GameDataLottory prize = data as GameDataLottory;
            if (prize.RewardContent.Count > 0)
            {
                items.Add(prize.RewardContent[0]);
            }
        }
        UIUtilityManager.SetChildrenItemImage(rewardGrid, items);
        base.Show();
    }
}
