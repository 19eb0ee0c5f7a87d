/*
 * Defines FacebookRewardAnimationEvent and a component that grants the Facebook reward when that
 * event arrives. It updates the stored reward state, adds the configured coin amount, and
 * refreshes resource displays. It then logs analytics, uploads user data and shows the reward
 * popup.
 */
using UnityEngine;
using CitrusFramework;
using Facebook;
using Facebook.Unity;

public class FacebookRewardAnimationEvent : CitrusGameEvent
{
}

public class UIFacebookTriggerButton : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
	
	void OnEnable()
	{
		// Every enabled instance handles the event, so each one grants the coins separately.
		CitrusEventManager.instance.AddListener<FacebookRewardAnimationEvent>(OnFacebookRewardAnimationEvent);
	}
	
	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<FacebookRewardAnimationEvent>(OnFacebookRewardAnimationEvent);
	}
	
	void OnFacebookRewardAnimationEvent(FacebookRewardAnimationEvent e)
	{
        UserStatusManager.Instance.SetFacebookReward(2);

		int rewardCount = GameValueManager.Instance.GetValue(GameValueManager.GameValueType.FacebookReward).Value;
		UserItemManager.Instance.AddItem((int)UserItemManager.ItemType.Coin, rewardCount);
		CitrusEventManager.instance.Raise(new ResourceUpdateEvent());

        Singleton<BIUtility>.Instance.GetFacebookRewards(rewardCount);

        Singleton<NetworkHost>.Instance.UploadAllUserData(false);
		
		CitrusEventManager.instance.Raise(new ShowRewardEvent((int)UserItemManager.ItemType.Coin, rewardCount));
    }
}
