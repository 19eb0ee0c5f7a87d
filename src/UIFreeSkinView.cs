using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using I2.Loc;

/// <summary>
/// Class FreeSkinViewCloseEvent.
/// </summary>
public class FreeSkinViewCloseEvent : CitrusGameEvent
{
}

/// <summary>
/// Class FreeSkinVideoSkipEvent.
/// </summary>
public class FreeSkinVideoSkipEvent : CitrusGameEvent
{

}

/// <summary>
/// Class UIFreeSkinView.
/// </summary>
public class UIFreeSkinView : UIMoveAnimationView
{
    /// <summary>
    /// The b close
    /// </summary>
    private bool bClose = false;

    /// <summary>
    /// Starts this instance.
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// Commons the popup show.
    /// </summary>
    /// <param name="bNoFade">if set to <c>true</c> [b no fade].</param>
    /// <param name="onClosed">The on closed.</param>
    public override void CommonPopupShow(bool bNoFade = false, Callback onClosed = null)
    {
        base.CommonPopupShow(bNoFade);
        // The onClosed argument is not passed to the base class, so callers cannot receive a close
        // callback through this override.
        bClose = false;
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<FreeSkinVideoEvent>(OnFreeSkinVideoEvent);
        CitrusEventManager.instance.AddListener<FreeSkinVideoSkipEvent>(OnFreeSkinVideoSkipEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<FreeSkinVideoEvent>(OnFreeSkinVideoEvent);
        CitrusEventManager.instance.RemoveListener<FreeSkinVideoSkipEvent>(OnFreeSkinVideoSkipEvent);
    }

    /// <summary>
    /// Watches the video.
    /// </summary>
    public void WatchVideo()
    {
        // Buttons stay disabled until the app resumes from pause or the view closes.
        ToggleButtonActive(false);
        int freeSkinAdCount = UserStatusManager.Instance.GetFreeSkinAdCount();
        UserStatusManager.Instance.SetFreeSkinAdCount(freeSkinAdCount + 1);
        // UnbiasedTime is used here, unlike the fail view's DateTime.Now, so changing the device
        // clock does not affect this timestamp.
        long freeSkinAdTicks = UnbiasedTime.Instance.Now().Ticks;
        UserStatusManager.Instance.SetFreeSkinAdTicks(freeSkinAdTicks);
    }

    /// <summary>
    /// Commons the popup hide.
    /// </summary>
    public override void CommonPopupClose()
    {
        // The bClose guard makes close run once per show, because the video event, the skip event
        // and resume can all call it.
        if (!bClose)
        {
            bClose = true;
            base.CommonPopupClose();
            CitrusEventManager.instance.Raise(new FreeSkinViewCloseEvent());
        }
    }

    void OnFreeSkinVideoEvent(FreeSkinVideoEvent e)
    {
        CommonPopupClose();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // On resume after the ad, the popup closes if no rewarded ad is available; otherwise
            // the buttons are enabled again.
            if (PoolBoss.IsActive(gameObject) && !AdsUtility.Instance.HaveRewarded())
            {
                CommonPopupClose();
            }
            else
            {
                ToggleButtonActive(true);
            }
        }
    }

    void OnFreeSkinVideoSkipEvent(FreeSkinVideoSkipEvent e)
    {
        CommonPopupClose();
    }
}
