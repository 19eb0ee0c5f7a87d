/*
 * The offer of extra moves when the player runs out. Show picks the diamond cost from the
 * PlusFiveCost array by how many times it has been bought this game, may switch to the discount
 * price, and sets the texts. AddStep spends diamonds, or opens the diamond shop; when that shop
 * closes, the charge is tried again. FreeAddStep resumes the game with the extra steps. Close
 * counts as refusing, and ShowEnd then reports the failure and ends the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class PlusFiveVideoEvent : CitrusGameEvent {}
public class PlusFiveVideoSkipEvent : CitrusGameEvent {}

public class UIPlusStepView : UIMoveAnimationView
{
    public GameObject normalGroup;
    public GameObject discountGroup;
    public GameObject discountLabel;

    public Text normalPrice;
    public Text originalPrice;
    public Text discountPrice;

    public Text currentDiamondText;

    public Text desc;

    [SerializeField]
    private AudioClip SFXOnShow;
    [SerializeField]
    private AudioClip SFXOnReturnToGame;

    /// <summary>
    /// Set in every Show, and charged by both AddStep and the diamond-shop close handler.
    /// </summary>
    int cost = 0;
    int normalCost = 0;
    int discountCost = 0;

    /// <summary>
    /// Set by Close and cleared by FreeAddStep or ShowEnd. ShowEnd ends the game only while it is
    /// set.
    /// </summary>
    bool bRefuseAddStep = false;
    /// <summary>
    /// Keeps Close from running twice per showing. Show resets it.
    /// </summary>
    bool bClose = false;

    void Awake()
    {
        // Both prices are read once at Awake. The original and discount labels never change after
        // this.
        normalCost = GameValueManager.Instance.GetValue((int)Data.GameValue.PlusStepPrice).Value;
        discountCost = GameValueManager.Instance.GetValue((int)Data.GameValue.PlusStepDiscountPrice).Value;

        originalPrice.text = normalCost.ToString();
        discountPrice.text = discountCost.ToString();
    }

    void Update()
    {
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<PlusFiveVideoEvent>(OnPlusFiveVideoEvent);
        CitrusEventManager.instance.AddListener<ResourceUpdateEvent>(OnResourceUpdateEvent);
        CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);

        CitrusEventManager.instance.AddListener<PlusFiveVideoSkipEvent>(OnPlusFiveVideoSkipEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<PlusFiveVideoEvent>(OnPlusFiveVideoEvent);
        CitrusEventManager.instance.RemoveListener<ResourceUpdateEvent>(OnResourceUpdateEvent);
        CitrusEventManager.instance.RemoveListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);

        CitrusEventManager.instance.RemoveListener<PlusFiveVideoSkipEvent>(OnPlusFiveVideoSkipEvent);
    }

    void OnResourceUpdateEvent(ResourceUpdateEvent e)
    {
        int diamondCount = UserItemManager.Instance.GetCount((int)Data.ItemID.Diamond);
        currentDiamondText.text = GameUtility.TransformToShorterForm(diamondCount);
    }

    void OnPlusFiveVideoEvent(PlusFiveVideoEvent e)
    {
        FreeAddStep();
    }

    void OnDiamondViewPostCloseEvent(DiamondViewPostCloseEvent e)
    {
        // Retries the charge after the diamond shop closes. If diamonds are still short, nothing
        // happens and the offer stays open. Unlike AddStep, this path does not call AddCoinCount
        // or upload user data.
        if(UserItemManager.Instance.TryRemoveItem((int)Data.ItemID.Diamond, cost))
        {
            GameMain.Instance.UsePlusFive();
            BIUtility.Instance.PlusStep(cost);

            FreeAddStep();

        }
    }

    public override void Show()
    {
        bClose = false;

        GameSoundManager.Instance.Play(SFXOnShow, 0.1f, true, GameSoundManager.SFXPriority.Kickable);

        base.Show();

        CitrusEventManager.instance.Raise(new MusicVolumeEvent(0.5f, 0.5f));

        bool bShowVideo = CanWatchVideo();

        // Example: with costs [10, 20, 30] and one prior use, cost is 20. With five prior uses,
        // the last value, 30, is reused. The array must not be empty.
        int count = GameMain.Instance.nPlusFiveCount;
        List<int> val = ((GameDataArray)GameArrayManager.Instance.ArrayDic[(int)GameData.Array.PlusFiveCost]).Value;
        if (count >= val.Count)
            cost = val[val.Count - 1];
        else
            cost = val[count];

        int diamondCount = UserItemManager.Instance.GetCount((int)Data.ItemID.Diamond);
        currentDiamondText.text = GameUtility.TransformToShorterForm(diamondCount);

        {
            // The discount applies only when the player cannot afford even the discount price, the
            // table cost equals the normal price, and the goal is almost reached. With normal 10,
            // discount 5 and 3 diamonds, cost becomes 5 and the discount group shows.
            bool bDiscount = diamondCount < discountCost && 
                cost == normalCost && GameMain.Instance.AlmostReachGoal();
                
            if(bDiscount)
            {
                cost = discountCost;
            }

            // normalPrice shows the final cost even while the discount group is the visible one.
            normalPrice.text = cost.ToString();

            normalGroup.SetActive(!bDiscount);
            discountGroup.SetActive(bDiscount);
            discountLabel.SetActive(bDiscount);
        }

        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            desc.text = "You'll lose the suns in this\nlevel if you give up now!";
        }
        else
        {
            desc.text = "WHAT A PITY...5 MORE STEPS \nMAY HELP!";
        }
    }

    public override void PostShow()
    {
        base.PostShow();
    }

    public override void Close()
    {
        if(!bClose)
        {
            bClose = true;

            // Closing without buying counts as a refusal, which ShowEnd acts on.
            bRefuseAddStep = true;

            CitrusEventManager.instance.Raise(new MusicVolumeEvent(1.0f, 0.5f));

            UnityScene.GetCurrentScene().RemoveAllHilite();
            
            base.Close();
        }
    }

    public void AddStep()
    {
        if(UserItemManager.Instance.TryRemoveItem((int)Data.ItemID.Diamond, cost))
        {
            // The spent diamonds are passed to AddCoinCount, which the failure report later reads
            // through fTotalCoinCost.
            GameMain.Instance.AddCoinCount(cost);

            GameMain.Instance.UsePlusFive();
            BIUtility.Instance.PlusStep(cost);

            FreeAddStep();

            NetworkHost.Instance.UploadAllUserData(false);
        }
        else
        {
            // plus_five is recorded as the diamond status before the shop opens. Its close event
            // then leads back to the retry handler.
            UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.plus_five;
            CitrusEventManager.instance.Raise(new ShowDiamondEvent(false));
        }
    }

    /// <summary>
    /// Shared by the video reward and both diamond paths. It calls base.Close directly, bypassing
    /// this class's Close. So bRefuseAddStep stays false, bClose is not set, and the music volume
    /// is not raised back here.
    /// </summary>
    void FreeAddStep()
    {
        bRefuseAddStep = false;

        CitrusEventManager.instance.Raise(new ResourceUpdateEvent());

        base.Close();

        GameMain.Instance.State = GameMain.GameState.Running;
        // The extra steps are granted by passing -5 to AddMoveStep. The counter used to price the
        // next offer is then increased.
        GameMain.Instance.AddMoveStep(-5);
        GameMain.Instance.AddPlusFiveCount();

        UnityScene.GetCurrentScene().RemoveAllHilite();

        GameSoundManager.Instance.Play(SFXOnReturnToGame, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
    }

    /// <summary>
    /// Watching an ad grants nothing here. The steps come later through PlusFiveVideoEvent, while
    /// this records the time and raises the ad count.
    /// </summary>
    public void WatchAd()
    {
        ToggleButtonActive(false);

        AdsUtility.Instance.ShowRewarded(AdsUtility.AdLocation.PlusFive);

        long dayTicks = UnbiasedTime.Instance.Now().Ticks;
        UserStatusManager.Instance.SetPlusFiveAdTicks(dayTicks);
        {
            int count = UserStatusManager.Instance.GetPlusFiveAdCount();
            UserStatusManager.Instance.SetPlusFiveAdCount(++count);
        }
    }

    /// <summary>
    /// PostClose runs whether or not the player refused.
    /// </summary>
    public void ShowEnd()
    {
        if (bRefuseAddStep)
        {
            BIUtility.Instance.FailGame(0, GameMain.Instance.Level.GameScore,
                GameMain.Instance.Level.GetStarsNum(),
                GameMain.Instance.nPlusFiveCount,
                GameMain.Instance.nHammerUseCount, GameMain.Instance.Level.PlayerRoundCounter,
                GameMain.Instance.fTotalIAP,
                GameMain.Instance.fTotalCoinCost);

            GameMain.Instance.State = GameMain.GameState.GameOver;
            bRefuseAddStep = false;
        }

        PostClose();
    }

    bool CanWatchVideo()
    {
        return false;
    }

    /// <summary>
    /// A skipped video is handled as a refusal through Close.
    /// </summary>
    void OnPlusFiveVideoSkipEvent(PlusFiveVideoSkipEvent e)
    {
        Close();
    }
}
