/*
 * Purchase-failure popup that clears both failure counters each time it is shown. If the player
 * picks the issues button, PostClose opens the main menu's feedback screen. That happens only in
 * the main menu scene.
 */
using UnityEngine;
using CitrusFramework;

public class UIFailPurchaseView : UIMoveAnimationView
{
    private bool bShouldShowFeedback = false;

    void Start()
    {

    }

    void Update()
    {

    }

    public override void Show()
    {
        base.Show();
        // Reset on every show so an earlier feedback choice does not carry over.
        bShouldShowFeedback = false;
        UserStatusManager.Instance.SetFailPurchaseCount(0);
		UserStatusManager.Instance.SetLastFailPurchaseCount(0);
    }

    public void ShowFeedback()
    {
        Singleton<BIUtility>.Instance.IAPFailNotice("button_issues");
		bShouldShowFeedback = true;
        Close();
    }

    public void CloseWindow()
    {
        Singleton<BIUtility>.Instance.IAPFailNotice("button_np");
        Close();
    }

	public override void PostClose()
	{
		base.PostClose();
		if (bShouldShowFeedback)
		{
			if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu)
			{
				GameMenuMain.Instance.ShowFeedback();
			}
		}
	}

    public bool WillShowFeedback()
    {
        return bShouldShowFeedback;
    }
}
