/*
 * Implements a weekly-card renewal popup. Show marks the status as renewing only when no other
 * status is set, and Close clears it only if it is still renewing. ShowCardSale raises a flag and
 * closes, and PostClose then opens the weekly card sale view.
 */
using UnityEngine;

public class UICardRenewView : UIMoveAnimationView 
{
    private bool bWillShowSale;
    // Use this for initialization
    void Start () 
    {
        
    }
    // Update is called once per frame
    void Update () 
    {
        
    }
    void OnEnable()
    {
        // The flag is reset on each enable, so a sale requested earlier does not carry over to the
        // next showing.
        bWillShowSale = false;
    }
    public void ShowCardSale()
    {
        bWillShowSale = true;
        Close();
    }
    public override void Show()
    {
        base.Show();
        if (UserStatusManager.currentWeeklyStatus == UserStatusManager.WeeklyCardStatus.none)
            UserStatusManager.currentWeeklyStatus = UserStatusManager.WeeklyCardStatus.weekly_card_renew;
    }
    public override void Close()
    {
         base.Close();
         // The status is only cleared if it is still the one Show set, so a status changed
         // meanwhile is kept.
         if (UserStatusManager.currentWeeklyStatus == UserStatusManager.WeeklyCardStatus.weekly_card_renew)
             UserStatusManager.currentWeeklyStatus = UserStatusManager.WeeklyCardStatus.none;
    }
    public override void PostClose()
    {
        base.PostClose();
        if (bWillShowSale)
            CitrusFramework.CitrusEventManager.instance.Raise(new ShowWeeklyCardSaleEvent(UIWeeklyCardSaleView.ViewMode.WeeklyCard));
    }
}
