/*
 * Defines the card reward popup and its events. Setup prints the progress over seven days; for
 * example, 3 shows "DAYS:3/7". After closing, the popup raises CardRewardPostCloseEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class CardRewardPostCloseEvent : CitrusGameEvent { }

public class ShowCardRewardEvent : CitrusGameEvent
{
	/// <summary>
	/// The day count that the receiver is expected to pass to Setup.
	/// </summary>
	public int Days;
	public ShowCardRewardEvent(int days)
	{
		Days = days;
	}
}
public class UICardRewardView : UIMoveAnimationView
{
	public Text rewardDay;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Setup(int days)
	{
		rewardDay.text = "DAYS:" + days.ToString() + "/7";
	}

	public override void PostClose () 
	{
		base.PostClose();
		CitrusEventManager.instance.Raise(new CardRewardPostCloseEvent());
	}
}
