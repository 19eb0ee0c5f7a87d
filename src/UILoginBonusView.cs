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
        for (int i = 0; i < rewardIds.Length; ++i)
        {
            GameObject cell;
            if (i < rewardGrid.childCount)
            {
                cell = rewardGrid.GetChild(i).gameObject;
            }
            else
            {
                cell = Instantiate(rewardPrefab);
                cell.transform.SetParent(rewardGrid, false);
            }
            cell.SetActive(true);
            cell.GetComponent<UIReward>().UpdateInformation(rewardIds[i], rewardCounts[i]);
        }
        for (int i = rewardIds.Length; i < rewardGrid.childCount; ++i)
        {
            rewardGrid.GetChild(i).gameObject.SetActive(false);
        }
    }
}
