using CitrusFramework;

/// <summary>
/// The game's ads: a banner, an interstitial at level start and rewarded videos. The ad network
/// behind it is a plain stand-in that never has an ad to fill a request, so nothing is ever
/// loaded or shown, HaveRewarded is false and no reward is ever granted.
/// </summary>
public class AdsUtility : Singleton<AdsUtility>
{
    /// <summary>
    /// Where a rewarded video is watched; the reward depends on it.
    /// </summary>
    public enum AdLocation
    {
        AddStamina,
        CoinShop,
        FailPass,
        PlusFive,
    }

    /// <summary>
    /// Cleared by a level end that shows its own promotion, so the next level start shows no ad.
    /// </summary>
    public bool bCanWatchLevelStart = true;

    /// <summary>
    /// Level starts since the last won level; the fail view offers its ad on odd counts.
    /// </summary>
    public int totalFailTime = 0;

    private bool mInterstitialLoaded = false;
    private bool mInterstitialShowing = false;
    private bool mRewardedLoaded = false;
    private bool mBannerWanted = false;
    private bool mInIAP = false;

    /// <summary>
    /// Asks the network for an interstitial; the stand-in network has none to give.
    /// </summary>
    public void LoadInterstitial()
    {
        mInterstitialLoaded = RequestAd();
    }

    /// <summary>
    /// True while an interstitial covers the game (music waits for it).
    /// </summary>
    public bool WithInterstitial()
    {
        return mInterstitialShowing;
    }

    /// <summary>
    /// Counts the level start and shows the level-start interstitial when one is loaded and no
    /// promotion replaced it.
    /// </summary>
    public void TryToShowLevelStart()
    {
        totalFailTime++;
        if (bCanWatchLevelStart && mInterstitialLoaded && !mInIAP)
        {
            mInterstitialLoaded = false;
            mInterstitialShowing = true;
        }
        bCanWatchLevelStart = true;
    }

    public void ResetFailCounter()
    {
        totalFailTime = 0;
    }

    /// <summary>
    /// Whether a rewarded video is ready to show; asks the network again when none is.
    /// </summary>
    public bool HaveRewarded()
    {
        if (!mRewardedLoaded)
        {
            mRewardedLoaded = RequestAd();
        }
        return mRewardedLoaded;
    }

    /// <summary>
    /// Shows a rewarded video for the location. With no video ready nothing is shown and no
    /// reward follows.
    /// </summary>
    public void ShowRewarded(AdLocation location)
    {
        if (!HaveRewarded())
        {
            GameDebug.Log("No rewarded video for " + location);
            return;
        }
        mRewardedLoaded = false;
    }

    public void ShowBanner()
    {
        mBannerWanted = true;
        UpdateBannerInfo();
    }

    public void HideBanner()
    {
        mBannerWanted = false;
        UpdateBannerInfo();
    }

    /// <summary>
    /// Asks the network for the banner when the game wants it and no purchase is running.
    /// </summary>
    public void UpdateBannerInfo()
    {
        if (mBannerWanted && !mInIAP)
        {
            RequestAd();
        }
    }

    /// <summary>
    /// Marks a store purchase as running (true) or ended (false); no ad shows meanwhile.
    /// </summary>
    public void SwitchIAPStatus(bool bInIAP)
    {
        mInIAP = bInIAP;
        UpdateBannerInfo();
    }

    /// <summary>
    /// The stand-in ad network: no ad ever fills a request.
    /// </summary>
    bool RequestAd()
    {
        return false;
    }
}
