/*
 * Implements one challenge quest entry. SetChallengeQuest fills its name, info and reward line and
 * records its type. ShowQuest then keeps the entry visible only for a matching type. Awake picks
 * the locked state at random. While locked, Update rewrites the lock condition and refreshes the
 * views every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIChallengeQuest : MonoBehaviourEx 
{
	public UIItem targetItem;
	public Transform queseInfo;
	public Transform rewards;
	public Transform lockCondition;

	public GameObject lockedView;
	public GameObject unlockedView;

	int id;
	int type;
	bool unlock;

	public  void SetChallengeQuest(int id)
	{
		this.id = id;

		var quest = GameChallengeManager.Instance.GetChallengeQuest(id);

		targetItem.SetUIObject(id, UIUtilityManager.GetQuestImage(id), quest.Name);

        UIUtility.SetText(queseInfo, quest.Info);

		string rewardName1 = GameItemManager.Instance.GetItem(quest.Reward1).Desc;
		string rewardName2 = GameItemManager.Instance.GetItem(quest.Reward2).Desc;
	    // Produces text such as "rewards:Coin x 5, Gem x 1" from the two reward items'
	    // descriptions and counts.
	    UIUtility.SetText(rewards, "rewards:" + rewardName1 + " x " + quest.Reward1Count + ", " + rewardName2 + " x " + quest.Reward2Count);

		this.type = quest.Type;

	}
	void Awake()
	{
		// The integer Range gives 1 to 9, and only 6 to 9 pass, so four in nine entries start
		// unlocked.
		unlock = Random.Range(1, 10) > 5;
		RefreshUnlockView ();
	}

	void Update()
	{
		CheckUnlock ();
	}

	void CheckUnlock()
	{
		if (!unlock)
		{
            UIUtility.SetText(lockCondition, "1/" + GameChallengeManager.Instance.GetChallengeQuest(id).Count);
			RefreshUnlockView ();
		}
	}

	void RefreshUnlockView()
	{
		lockedView.SetActive (!unlock);
		unlockedView.SetActive (unlock);
	}

	public void ShowQuest(int type)
	{
		// Visibility follows the type stored by SetChallengeQuest, so that call must come first.
		gameObject.SetActive (this.type == type);
	}

	public void GetReward()
	{
		UIPopupPanel.Show ("You get the rewards!");
	}
}
