/*
 * Popup that stores a like flag and a reward of 25, opens the Facebook page, and closes when the
 * app resumes afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIFBLikeView : UIMoveAnimationView
{
	private const string PageID = "YOUR_FACEBOOK_PAGE_ID";
	
	bool bLiked = false;
	
	void Start()
	{
	
	}

	void Update()
	{
		
	}

	public void ShowFBPage()
	{
		UserStatusManager.Instance.SetFBLikeTime(1);
		ToggleButtonActive(false);
		bLiked = true;

		UserStatusManager.Instance.SetFBLikeReward(25);
		Application.OpenURL("https://www.facebook.com/examplegamepage");
	}
	
	void OnApplicationPause(bool isPause)
	{
		// bLiked limits closing to resumes that follow ShowFBPage.
		if (!isPause && bLiked)
		{
			Close();
		}
	}

	public override void Close()
	{
		base.Close();
		bLiked = false;
	}
}
