using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// The shared message popup: a localized text with an optional extra line, or a row of rewards
/// (one UIReward cell per item) with an optional tip picked by index.
/// </summary>
public class UICommonPopup : UIMoveAnimationView
{
    public GameObject textGroup;
    public Text messageText;
    public Text extraText;
    public GameObject rewardGroup;
    public Transform rewardGrid;
    public GameObject rewardPrefab;
    public Text tipText;
    // Tip texts by tip index; index 0 shows no tip.
    public List<string> tips = new List<string>();

    public void ShowText(string message, string extra)
    {
        textGroup.SetActive(true);
        rewardGroup.SetActive(false);
        messageText.text = ScriptLocalization.Get(message);
        extraText.gameObject.SetActive(!string.IsNullOrEmpty(extra));
        extraText.text = extra ?? string.Empty;
        CommonPopupShow(false, null);
    }

    public void ShowReward(List<int> itemIds, List<int> itemCounts, int tipIndex)
    {
        textGroup.SetActive(false);
        rewardGroup.SetActive(true);
        UIReward.ShowInGrid(rewardGrid, rewardPrefab, itemIds, itemCounts);
        bool bTip = tipIndex > 0 && tipIndex < tips.Count;
        tipText.gameObject.SetActive(bTip);
        tipText.text = bTip ? ScriptLocalization.Get(tips[tipIndex]) : string.Empty;
        CommonPopupShow(false, null);
    }

    public void ShowLottoryReward(GameDataLottory reward)
    {
        ShowReward(reward.RewardContent, reward.RewardNumber, 0);
    }
}
