/*
 * Logs BI links for the opening and the detail button, and opens the diamond view through a
 * ShowDiamondEvent while recording that it did so.
 */
using UnityEngine;
using CitrusFramework;

public class UIStarterPackTrigger : UIMoveAnimationView
{
	bool bShouldShowDiamondView;

	void Start()
	{
		
	}
	
	void Update()
	{
		
	}

	public override void Show()
	{
		base.Show();
		bShouldShowDiamondView = false;
		BIUtility.Instance.LinkPackage("onsale_open");
	}

	public void ShowDiamondView()
	{
		BIUtility.Instance.LinkPackage("button_detail");
		// Set before Close so HaveShownDiamondView reports true from then on; Show resets it to
		// false.
		bShouldShowDiamondView = true;
		Close();
		UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.on_sale_banner;
		CitrusEventManager.instance.Raise(new ShowDiamondEvent(true));
	}

	public override void PostClose()
	{
		base.PostClose();
	}

	public bool HaveShownDiamondView()
	{
		return bShouldShowDiamondView;
	}
}
