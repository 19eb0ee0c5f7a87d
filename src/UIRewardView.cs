/*
 * Declares the event that carries a RewardList, and a view that fills a fixed set of UIReward
 * slots from that list and then shows itself. Slot i is used when the list has an i-th entry and
 * is hidden otherwise; entries beyond the number of slots are not shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using CitrusFramework;

public class ShowRewardViewEvent : CitrusGameEvent
{
    public RewardList rewardList;

    public ShowRewardViewEvent( RewardList list ) : base() { rewardList = list; }
}

public class UIRewardView : UIMoveAnimationView
{
    public List<UIReward> rewardList;

    // Use this for initialization
    void Start () 
    {
    }

    void Update () 
    {
    }

    public void Setup( RewardList reward )
    {
        for( int i = 0; i < rewardList.Count; i ++ )
        {
            // For example, 4 slots with 2 rewards shows slots 0–1 and hides slots 2–3.
            rewardList[i].gameObject.SetActive( i < reward.list.Count );
			
			if( i < reward.list.Count)
				rewardList[i].Setup( reward.list[i] );
        }

        Show();
    }
}
