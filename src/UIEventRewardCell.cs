/*
 * One row of the event reward list. Setup picks the event entry by index. Refresh compares the
 * player's total sunflowers with that entry's threshold to switch between the finished and
 * unfinished groups, shows the reward icon and count, and fills the progress bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEventRewardCell : MonoBehaviour
{
	public GameObject finishGroup;
	public GameObject unfinishGroup;

	public List<GameObject> finishRewards;
	public List<GameObject> unfinishRewards;

	public Text finishRewardCount;
	public Text unfinishRewardCount;
	
	public Image progress;
	public Text progressText;

	public GameObject line;
	
	private GameDataEvent eventData;

	void Start()
	{
		
	}

	void Update()
	{
		
	}

	void OnEnable()
	{
		Refresh();
	}
	
	public void Setup(int index)
	{
		// The separator line is hidden on the last row only.
		line.SetActive(index < GameEventManager.Instance.GetTotalRewardCount() - 1);
		
		eventData = GameEventManager.Instance.GetEventData(index);
		Refresh();
	}

	void Refresh()
	{
		// OnEnable can run before Setup, when no entry is assigned yet.
		if (eventData == null)
		{
			return;
		}
		
		int totalCollection = UserStatusManager.Instance.GetTotalSunflower();
		bool bFinish = eventData.Flower <= totalCollection;
		finishGroup.SetActive(bFinish);
		unfinishGroup.SetActive(!bFinish);

		int idForReward = eventData.Reward[0];
		int count = eventData.Count[0];

		int indexReward = UserItemManager.ChangeRewardIdToIndex(idForReward);
		// Only the icon matching the reward index is shown; an index outside 0–3 shows none.
		for (int i = 0; i < 4; ++i)
		{
			finishRewards[i].SetActive(i == indexReward);
			unfinishRewards[i].SetActive(i == indexReward);
		}

		string rewardCountText;
		// A HammerExtra count of 2 reads "2h"; other items read "x2".
		if (indexReward == (int)UserItemManager.ItemType.HammerExtra)
			rewardCountText = count + "h";
		else
			rewardCountText = "x" + count;
		
		finishRewardCount.text = rewardCountText;
		unfinishRewardCount.text = rewardCountText;

		// 150 of 100 gives a full bar but the text "150/100".
		progress.fillAmount = Mathf.Min((float)totalCollection / (float)eventData.Flower, 1);
		progressText.text = totalCollection + "/" + eventData.Flower;
	}
}
