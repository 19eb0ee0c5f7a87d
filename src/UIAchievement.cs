using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievement view: one child of the grid per achievement table, showing the player's stars
/// against the table's next threshold and that threshold's reward item.
/// </summary>
public class UIAchievement : UIMoveAnimationView
{
    public Transform achievementGrid;

    public override void Show()
    {
        int stars = UserDataManager.Instance.LevelDataSave.GetLevelStarCount(0, GameLevelManager.Instance.GetLevelCount());
        int i = 0;
        foreach (GameDataManager.IDataWrapper data in GameAchievementManager.Instance.AchievementDic.Values)
        {
            if (i >= achievementGrid.childCount)
            {
                break;
            }
            GameDataAchievement.Steps steps = (data as GameDataAchievement).Achievement;
            if (steps.StarLevel.Count > 0)
            {
                // The first threshold not yet reached, or the last one once all are reached.
                int step = steps.StarLevel.FindIndex(level => level > stars);
                if (step < 0)
                {
                    step = steps.StarLevel.Count - 1;
                }
                Transform cell = achievementGrid.GetChild(i);
                UIUtility.SetText(cell, UIUtility.GetFractionText(stars, steps.StarLevel[step], false, true));
                UIUtility.SetImage(cell, UIUtilityManager.GetItemImage(steps.RewardType[step]));
            }
            ++i;
        }
        base.Show();
    }
}
