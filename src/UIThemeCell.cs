/*
 * Drives one cell of the theme list for a single theme. Setup stores the theme, loads its sprite,
 * and refreshes three things: the selection highlight, the lock/download/price status and the
 * download progress bar. While the cell is enabled, it listens for theme events and handles only
 * those whose name matches its own theme; the update event is the exception, and it only re-checks
 * selection. UpdateStatus computes the bCanUse, bHaveFreeTrial, bInEvent, bNeedDownload and
 * bNeedUpdate flags, and SetupPrice and OnClickCell read them afterwards. A click does one of
 * three things based on those flags: it switches to the theme (starting a trial timer the first
 * time), starts a purchase, or starts a download or update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using CitrusFramework;
using UnityEngine.Purchasing;

public class UIThemeCell : MonoBehaviour
{
    public GameObject Selected;
    public GameObject Limited;
    public UnityEngine.UI.Image ThemeImage;

    public Text LockText;
    public Text DownLoadText;

    public GameObject PriceGroup;
    public Text PriceLabel;
    public Text TrialLabel;

    public GameObject LockGroup;
    public GameObject DownLoadGroup;

    public GameObject ProgressGroup;
    public RectTransform ProgressBar;

    /// <summary>
    /// Set by SetupPrice only while the theme is not usable, and null when the IAP controller has
    /// no product for the theme's ProductId.
    /// </summary>
    public Product iapProduct;

    /// <summary>
    /// Index 0 is the background for an unselected cell and index 1 for the selected one, so the
    /// list needs at least two entries.
    /// </summary>
    public List<Sprite> bgSprites;
    public UnityEngine.UI.Image bg;

    /// <summary>
    /// UIThemeView hides this child and then animates it in on the first cell when the theme count
    /// has grown.
    /// </summary>
    public Transform anim;
    /// <summary>
    /// Stays null until Setup runs, which is why OnEnable skips its refresh for cells not yet set
    /// up.
    /// </summary>
    GameTheme gameTheme;
    private string themeName;

    /// <summary>
    /// Recomputed on every UpdateStatus call.
    /// </summary>
    bool bCanUse;
    bool bHaveFreeTrial;

    bool bNeedDownload;
    bool bNeedUpdate;

    private bool bInEvent;
    /// <summary>
    /// Width range of the progress bar, used in UpdateProgress.
    /// </summary>
    private const float BarMin = 35;
    private const float BarMax = 547.2f;
    // Use this for initialization
    void Start ()
    {
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    /// <summary>
    /// Listeners are removed in OnDisable, so events raised while the cell was hidden are missed;
    /// the refresh below catches up once the cell has a theme.
    /// </summary>
    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ThemeUpdateEvent>(OnThemeUpdateEvent);
        CitrusEventManager.instance.AddListener<ThemeProgressEvent>(OnThemeProgressEvent);
        CitrusEventManager.instance.AddListener<ThemeStatusEvent>(OnThemeStatusEvent);
        CitrusEventManager.instance.AddListener<ThemePurchaseFinishEvent>(OnThemePurchaseFinishEvent);

        if (gameTheme != null)
        {
            SwitchSelection();
            UpdateStatus();
            UpdateProgress();
        }
    }

    void OnDisable()
    {

        CitrusEventManager.instance.RemoveListener<ThemeUpdateEvent>(OnThemeUpdateEvent);

        CitrusEventManager.instance.RemoveListener<ThemeProgressEvent>(OnThemeProgressEvent);

        CitrusEventManager.instance.RemoveListener<ThemeStatusEvent>(OnThemeStatusEvent);

        CitrusEventManager.instance.RemoveListener<ThemePurchaseFinishEvent>(OnThemePurchaseFinishEvent);

        // The sprite is dropped while hidden; UIThemeView.Setup calls SetupImage to load it again
        // when the list reopens.
        ThemeImage.sprite = null;
        
    }

    void OnThemePurchaseFinishEvent(ThemePurchaseFinishEvent e)
    {
        // During a purchase restore no gain popup is shown for restored themes; UIThemeView resets
        // the status to None when the restore ends.
        if (Singleton<NetworkHost>.Instance.iapController.restoreStatus == UnityIAPController.RestoreStatus.Restore)
        {
            return;
        }
        // Every enabled cell receives the event, and only the cell for the bought theme raises the
        // gain popup, so it appears once.
        if (e.themeName == themeName)
        {
            CitrusEventManager.instance.Raise(new ShowThemeGainEvent(gameTheme.ThemeName));
        }
    }

    public void Setup(GameTheme theme)
    {
        this.gameTheme = theme;
        this.themeName = theme.ThemeName;

        
        // The sprite path is the fixed folder plus the lower-cased theme name, which is why
        // themeName is assigned first.
        ThemeImage.sprite = Singleton<GameAssetManager>.Instance.LoadAsset<Sprite>("assets/abbundlesource/themecontroller/" + themeName.ToLower(), false);
        ThemeImage.SetNativeSize();
        SwitchSelection();
        UpdateStatus();
        UpdateProgress();
    }

    public void SetupImage()
    {
        ThemeImage.sprite = Singleton<GameAssetManager>.Instance.LoadAsset<Sprite>("assets/abbundlesource/themecontroller/" + themeName.ToLower(), false);
    }

    void OnThemeUpdateEvent(ThemeUpdateEvent e)
    {
        SwitchSelection();
    }

    void SwitchSelection()
    {

        // A theme is selected when its name equals the current theme type stored in
        // UserStatusManager.
        bool bSelected = (themeName == UserStatusManager.Instance.GetCurrentThemeType());
        Selected.SetActive(bSelected);

        bg.sprite = bSelected ? bgSprites[1] : bgSprites[0];

    }

    void OnThemeProgressEvent(ThemeProgressEvent e)
    {
        if (e.Name == themeName)
        {
            UpdateProgress();
        }
    }

    void UpdateProgress()
    {
        // A negative Progress means no download is running, so the bar is hidden. For example,
        // Progress 0.5 gives a width of 35 + 512.2 × 0.5 = 291.1, Progress 1 gives 547.2, and
        // Progress 0 gives 0 rather than BarMin.
        ProgressGroup.SetActive(gameTheme.Progress >= 0);
        ProgressBar.sizeDelta = new Vector2(gameTheme.Progress <= 0 ? 0 : (BarMin + (BarMax - BarMin) * gameTheme.Progress), ProgressBar.sizeDelta.y);
    }

    void OnThemeStatusEvent(ThemeStatusEvent e)
    {
        if (e.Name == themeName)
        {
            UpdateStatus();
        }
    }

    void UpdateStatus()
    {
        int remotelVersion = Singleton<GameAssetManager>.Instance.GetRemoteThemeVersion(themeName);
        int localVersion = Singleton<GameAssetManager>.Instance.GetLocalThemeVersion(themeName);
        bInEvent = gameTheme.IsInEvent;
        // A free trial only counts while the theme has not been obtained.
        bHaveFreeTrial = gameTheme.bHaveFreeTrial && !UserStatusManager.Instance.HaveObtainedTheme(themeName);
        bCanUse = (UserStatusManager.Instance.HaveObtainedTheme(themeName) || bInEvent || bHaveFreeTrial);

        // The Classic theme never needs a download. An update needs an existing local copy that is
        // older than the remote one: remote 3 and local 2 means update, while local 0 means
        // download whatever the remote version is.
        bNeedUpdate = themeName != "Classic" && remotelVersion > localVersion && localVersion > 0;
        bNeedDownload = themeName != "Classic" && localVersion <= 0;

        // SetupPrice reads the flags set just above, so it has to come after them.
        SetupPrice();

        // An event theme the user does not own keeps its lock panel showing the notice key even
        // though it is usable, unless an update is pending.
        bool showEventSpecial = (bInEvent && !UserStatusManager.Instance.HaveObtainedTheme(themeName) && !bNeedUpdate);
        LockGroup.SetActive((!bCanUse || showEventSpecial) && gameTheme.Progress < 0);

        if (showEventSpecial)
        {
            LockText.text = gameTheme.NoticeKey;
        }
        else
        {
            LockText.text = gameTheme.UnlockDesc;
        }
        DownLoadGroup.SetActive((bNeedDownload || bNeedUpdate) && gameTheme.Progress < 0);
        // The download prompt takes priority, so the lock panel is hidden whenever the download
        // group shows.
        if (DownLoadGroup.activeSelf)
        {
            LockGroup.SetActive(false);
        }
        if (bNeedDownload)
        {
            DownLoadText.text = "Click to download";
        }
        else if (bNeedUpdate)
        {
            DownLoadText.text = "Click to update";
        }
    }

    public void OnClickCell()
    {
        Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.defaultButtonSound);
        // The click sound plays even when the click is then ignored, either because the theme is
        // already current or because a download is in progress.
        if (themeName == UserStatusManager.Instance.GetCurrentThemeType()) return;

        if (gameTheme.Progress >= 0) return;

        // The remote version decides whether the server is reachable and is also passed to the
        // download.
        int remotelVersion = Singleton<GameAssetManager>.Instance.GetRemoteThemeVersion(themeName);
        // The theme is usable and up to date, so it becomes the current theme.
        if (bCanUse && !bNeedUpdate && !bNeedDownload)
        {

            //trial
            if (bHaveFreeTrial && gameTheme.TimerId >= 0)
            {
                long trialTime = UserStatusManager.Instance.GetThemeTimerAtIndex(gameTheme.TimerId);
                // A timer value of 0 means the trial has not started. The current unbiased time is
                // stored as its start, and SetupPrice then changes the label from FREE TRIAL to
                // hours left.
                if (trialTime == 0L)
                {
                    UserStatusManager.Instance.SetThemeTimerAtIndex(gameTheme.TimerId, UnbiasedTime.Instance.Now().Ticks);
                    SetupPrice();
                }

                // The saved id is TimerId + 1, so 0 is reserved for themes opened without a trial.
                UserStatusManager.Instance.SetLastThemeTimerId(gameTheme.TimerId + 1);
            }
            else
            {
                UserStatusManager.Instance.SetLastThemeTimerId(0);
            }

            UserStatusManager.Instance.SetCurrentThemeType(themeName);

            // Every enabled cell re-checks its selection on this event, and UIThemeView refreshes
            // its decoration.
            CitrusEventManager.instance.Raise(new ThemeUpdateEvent());
            Resources.UnloadUnusedAssets();
            if(UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameStarting)
            {
                GameInitLoading.Instance.ResetThemeTrigger();
            }
        }
        else if(!bCanUse && !bNeedDownload && !bNeedUpdate)
        {
            OnPurchaseTheme();
        }
        //download
        else if (remotelVersion <= 0)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des", null));
        }
        else if (bNeedDownload)
        {
            // The coroutine runs on the asset manager, so it does not depend on this cell staying
            // active.
            Singleton<GameAssetManager>.Instance.StartCoroutine(Singleton<GameAssetManager>.Instance.crDownloadTheme(
            themeName, remotelVersion));

        }
        else if (bNeedUpdate)
        {
            Singleton<GameAssetManager>.Instance.StartCoroutine(Singleton<GameAssetManager>.Instance.crDownloadTheme(
            themeName, remotelVersion, false, true, true));
        }
    }

    public void SetupPrice()
    {
        // While a download or update is pending or running, the Limited tag and the price are both
        // hidden.
        bool bDownload = bNeedDownload || bNeedUpdate || gameTheme.Progress >= 0;
        Limited.SetActive(!bDownload && (bInEvent || bHaveFreeTrial));
        PriceGroup.gameObject.SetActive(!bDownload && !bCanUse);
        if (!bCanUse)
        {
            iapProduct = Singleton<NetworkHost>.Instance.iapController.GetProductById(gameTheme.ProductId);
            // When the store has no localized price, the configured Price is shown after a dollar
            // sign.
            if (iapProduct != null && iapProduct.metadata != null && iapProduct.metadata.localizedPriceString != null)
            {
                PriceLabel.text = GameUtility.ShortenPriceString(iapProduct.metadata.localizedPriceString);

            }
            else
            {
                PriceLabel.text = "$" + gameTheme.Price;

            }
        }
        // The event label takes priority over the trial label.
        if(bInEvent)
        {
            TrialLabel.text = "LIMITED TIME";
        }
        else if(bHaveFreeTrial)
        {
            long trialTime = UserStatusManager.Instance.GetThemeTimerAtIndex(gameTheme.TimerId);
            if(trialTime == 0L)
            {
                TrialLabel.text = "FREE TRIAL";
            }
            else
            {
                // -1 marks a trial that is over and whose offer was shown.
                DateTime uninstallTime = new DateTime(Math.Max(trialTime, 0L));
                uninstallTime = uninstallTime.AddHours(1);
                int remainHour = 0;
                DateTime nowTime = UnbiasedTime.Instance.Now();
                if (nowTime.CompareTo(uninstallTime) < 0)
                {
                    // A trial lasts one hour from its start. Whole hours are truncated and then
                    // one is added, so 20 minutes left gives (int)0.33 + 1 = 1 hour left.
                    remainHour = (int)(uninstallTime - nowTime).TotalHours + 1;
                }
                TrialLabel.text = remainHour + " Hour Left";
            }
        }

    }

    public void OnPurchaseTheme()
    {
        if(bCanUse)
        {
            return;
        }
        // Price is text here and is parsed into the amount passed to the IAP controller.
        Singleton<NetworkHost>.Instance.iapController.ProcessPayment(float.Parse(gameTheme.Price), gameTheme.ProductId);
    }
}
