using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily login bonus: the day of the 7-day cycle and one UIReward cell per reward of that day.
/// </summary>
public class UILoginBonusView : UIMoveAnimationView
{
    public Text dayText;
    public Transform rewardGrid;
    public GameObject rewardPrefab;

    public void Init(int[] rewardIds, int[] rewardCounts, int currentLoginDays)
    {
        dayText.text = "Day " + ((currentLoginDays - 1) % 7 + 1);
        UIReward.ShowInGrid(rewardGrid, rewardPrefab, rewardIds, rewardCounts);
    }
}
