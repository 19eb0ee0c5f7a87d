using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIDiamondView : UIMoveAnimationView
{
	public enum ViewType
	{
		Diamond,
		Gold,
	}
	
	public GameObject grid;
	public GameObject cellPrefab;
	public GameObject packGrid;
	public GameObject packPrefab;
	public RectTransform content;
	public GameObject adGroup;
	public GameObject DoubleCoinGroup;
	public Text DoubleCoinDays;

	public UIDiamondCell CardCell;
	public GameObject CardPackInfo;
	public Text CardDays;

	public RectTransform rect;

    private DateTime openTime;
    private bool bPressPurchase = false;
    private bool bFinishPurchase = false;

    public ViewType currentType;
	
	void Awake()
	{
		RefreshGrid();
	}

	void Update()
	{
		
	}

	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<DiamondPurchaseSucceedEvent>(OnDiamondPurchaseSucceedEvent);
		CitrusEventManager.instance.AddListener<PurchaseDavinciPackEvent>(OnPurchaseDavinciPackEvent);
		CitrusEventManager.instance.AddListener<AdCoinShopFinishEvent>(OnAdCoinShopFinishEvent);
		CitrusEventManager.instance.AddListener<CardRewardPostCloseEvent>(OnCardRewardPostCloseEvent);
		CitrusEventManager.instance.AddListener<CloseUnlimitedViewEvent>(OnCloseUnlimitedViewEvent);
        CitrusEventManager.instance.AddListener<StartPurchaseEvent>(OnStartPurchaseEvent);
        CitrusEventManager.instance.AddListener<FinishPurchaseEvent>(OnFinishPurchaseEvent);
    }

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<DiamondPurchaseSucceedEvent>(OnDiamondPurchaseSucceedEvent);
		CitrusEventManager.instance.RemoveListener<PurchaseDavinciPackEvent>(OnPurchaseDavinciPackEvent);
		CitrusEventManager.instance.RemoveListener<AdCoinShopFinishEvent>(OnAdCoinShopFinishEvent);
		CitrusEventManager.instance.RemoveListener<CardRewardPostCloseEvent>(OnCardRewardPostCloseEvent);
		CitrusEventManager.instance.RemoveListener<CloseUnlimitedViewEvent>(OnCloseUnlimitedViewEvent);
        CitrusEventManager.instance.RemoveListener<StartPurchaseEvent>(OnStartPurchaseEvent);
        CitrusEventManager.instance.RemoveListener<FinishPurchaseEvent>(OnFinishPurchaseEvent);
    }
    
    private void OnStartPurchaseEvent(StartPurchaseEvent e)
    {
        bPressPurchase = true;
    }

    private void OnFinishPurchaseEvent(FinishPurchaseEvent e)
    {
        bFinishPurchase = true;
    }

    public override void CommonPopupShow(bool bNoFade = false, Callback onClosed = null)
	{
		Singleton<AdsUtility>.Instance.HideBanner();

        openTime = UnbiasedTime.Instance.Now();
        bPressPurchase = false;
        bFinishPurchase = false;

        if (UserStatusManager.currentWeeklyStatus == UserStatusManager.WeeklyCardStatus.none)
		{
			UserStatusManager.currentWeeklyStatus = UserStatusManager.WeeklyCardStatus.shop;
		}

		DoubleCoinGroup.SetActive(false);
		DoubleCoinDays.text = GameLevelManager.Instance.EventLeftDays.ToString();

        int level = (GameArrayManager.Instance.ArrayDic[(int)GameArrayManager.ArrayType.LevelValue] as GameDataArray).Value[0];
		long daysPast = GameUtility.CalculateTheDayAfterTick(UserStatusManager.Instance.GetWeeklyCardTick(), UnbiasedTime.Instance.Now());
		bool bCanPurchaseCard = daysPast > 7;
		
		UnityEngine.UI.GridLayoutGroup gridLayout = gridRect.GetComponent<UnityEngine.UI.GridLayoutGroup>();

		bool bUnlockCard = level <= UserStatusManager.Instance.GetClearedLevel();
		int numberOffset = 4;
		
		if (!bUnlockCard)
		{
			CardCell.gameObject.SetActive(false);
			CardPackInfo.SetActive(false);
		}
		else
		{
			CardCell.gameObject.SetActive(bCanPurchaseCard);
			CardPackInfo.SetActive(!bCanPurchaseCard);
			if (!bCanPurchaseCard)
			{
				CardDays.text = (7 - daysPast).ToString();
			}
			++numberOffset;
		}

		 bool bActiveWeekendSale = GameLevelManager.Instance.IsInWeekEnd && UserStatusManager.Instance.CanPurchaseWeekEndSale();
		 packGrid.transform.GetChild(0).gameObject.SetActive(bActiveWeekendSale);
		 if (bActiveWeekendSale)
		 {
			 ++numberOffset;
		 }

		bool bFailPackValid = UserStatusManager.Instance.FailPackageValid();
		packGrid.transform.GetChild(1).gameObject.SetActive(bFailPackValid);
		if (!bFailPackValid)
		{
			--numberOffset;
		}

		content.anchoredPosition = new Vector2(0, 559.41f);
		gridLayout.padding.top = 133 + numberOffset * 280;
		content.sizeDelta = new Vector2(982, 1360 + numberOffset * 280);

		adGroup.SetActive(false);

		base.CommonPopupShow(bNoFade, onClosed);
	}

	public override void PostShow()
	{
		base.PostShow();
		
		bool bShowAdGroup = CanWatchAd();
		adGroup.SetActive(bShowAdGroup);
		if (bShowAdGroup)
		{
			Singleton<BIUtility>.Instance.PreWatchAd("coin_empty");			
		}
		
		GameObject packObject = packGrid.transform.GetChild(0).gameObject;
		if (packObject.activeInHierarchy)
		{
			packObject.GetComponent<UIPackCell>().ShowEffect(true);
		}
	}
	
	void OnDiamondPurchaseSucceedEvent(DiamondPurchaseSucceedEvent e)
	{
		StartCoroutine(CloseWithMessage(e.bUnlimited, e.purchasePrice));
	}

	void OnPurchaseDavinciPackEvent(PurchaseDavinciPackEvent e)
	{
		StartCoroutine(CloseWithMessage(false, 135, true, 3));
	}

	public override void Close()
	{
		CommonPopupClose();
	}

	public void DiamondViewPostClose()
	{
		CitrusEventManager.instance.Raise(new DiamondViewPostCloseEvent());

		if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain)
		{
			Singleton<AdsUtility>.Instance.ShowBanner();
		}
	}

    public void GoldViewPostClose()
    {
        CitrusEventManager.instance.Raise(new GoldViewPostCloseEvent());
    }

    void RefreshGrid()
	{
		UIDiamondCell[] cells = grid.GetComponentsInChildren<UIDiamondCell>();
		int needCount = GameDiamondManager.DiamondProductCount;
		int[] diamondCellOrderArray = new[] {0, 1, 2, 3, 4, 5};

		for (int i = 0; i < needCount; ++i)
		{
			UIDiamondCell cell = null;
			if (i < cells.Length)
			{
				cell = cells[i];
				cell.gameObject.SetActive(true);
			}
			else
			{
				GameObject c = Instantiate(cellPrefab);
				c.transform.SetParent(grid.transform, false);
				cell = c.GetComponent<UIDiamondCell>();
			}

			if (currentType == ViewType.Diamond)
			{
				cell.UpdateInformation(diamondCellOrderArray[i], this);
                buttons.Add(cell.GetComponent<Button>());
            }
		}

		for (int i = 0; i < 3; ++i)
        {
			GameObject c = Instantiate(packPrefab);
			c.transform.SetParent(packGrid.transform, false);
			c.GetComponent<UIPackCell>().Setup(i, false);
            buttons.Add(c.GetComponent<Button>());
        }

        for (int i = 0; i < 2; ++i)
        {
            GameObject c = Instantiate(packPrefab);
            c.transform.SetParent(packGrid.transform, false);
			c.transform.SetSiblingIndex(i);
            c.GetComponent<UIPackCell>().Setup(i + 3, false);
            buttons.Add(c.GetComponent<Button>());
        }

        CardCell.SetSpecialDiamondCell(this);

		for (int i = needCount; i < cells.Length; ++i)
		{
			cells[i].gameObject.SetActive(false);
		}
	}

    public IEnumerator CloseWithMessage(bool bWithUnlimitedLife, int price, bool bDiamond = true, int charId = -1)
    {
        ToggleButtonActive(false);

        if (bDiamond && charId <= 0)
        {
            CitrusEventManager.instance.Raise(new ShowRewardEvent(1, price));
        }
        else if (bDiamond && charId > 0)
        {
            List<int> rewards = new List<int>();
            List<int> counts = new List<int>();
            rewards.Add(GameSkillManager.Instance.LoadAlly(charId).PieceId[0]);
            rewards.Add(1);
            counts.Add(1);
            counts.Add(price);
            CitrusEventManager.instance.Raise(new ShowRewardEvent(rewards, counts));
        }
        else
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Purchase_Coins_Success", price.ToString()));
        }

        while (UnityScene.GetCurrentSceneWithCommonPopups().HaveMessage())
        {
            yield return null;
        }

        if (bWithUnlimitedLife)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Unlimited_Life_Notice", null));

            while (UnityScene.GetCurrentSceneWithCommonPopups().HaveMessage())
            {
                yield return null;
            }
        }

        if (charId > 0)
        {
            yield return UnityScene.GetCurrentSceneWithCommonPopups().StartCoroutine(UnityScene.GetCurrentSceneWithCommonPopups().crProcessSkinGain(charId));
        }

        CommonPopupClose();
    }

    public override void CommonPopupClose()
	{		
		base.CommonPopupClose();

		Singleton<BIUtility>.Instance.ShopStayEvent(bPressPurchase, bFinishPurchase, (int)(UnbiasedTime.Instance.Now() - openTime).TotalSeconds);

		UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.unknown;
		if (UserStatusManager.currentWeeklyStatus == UserStatusManager.WeeklyCardStatus.shop)
		{
			UserStatusManager.currentWeeklyStatus = UserStatusManager.WeeklyCardStatus.none;
		}
	    
		GameObject packObject = packGrid.transform.GetChild(0).gameObject;
		if (packObject.activeInHierarchy)
		{
			packObject.GetComponent<UIPackCell>().ShowEffect(false);
		}
    }

    public void WatchAd()
	{
		if (!Singleton<AdsUtility>.Instance.HaveRewarded())
		{
			CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des", null));
			return;
		}
		
		UserStatusManager.Instance.SetAdCoinShopTime(UserStatusManager.Instance.GetAdCoinShopTime() + 1);
		UserStatusManager.Instance.SetAdCoinShopTick(System.DateTime.Now.Ticks);
		Singleton<AdsUtility>.Instance.ShowRewarded(AdsUtility.AdLocation.CoinShop);
						
		Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.defaultButtonSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
		ToggleButtonActive(false);
		UnityTimer.Start(this, 2.0f, () => { ToggleButtonActive(true); });
#if UNITY_EDITOR
		CitrusEventManager.instance.Raise(new AdCoinShopFinishEvent());
#endif
	}

	public static bool CanWatchAd()
	{
		if (!Singleton<AdsUtility>.Instance.HaveRewarded())
			return false;

		if (UserStatusManager.Instance.GetIAPValue() > GameValueManager.Instance.GetValue(GameValueManager.GameValueType.AdCoinShopMaxIAPValue).Value)
			return false;

		if (UserStatusManager.Instance.GetClearedLevel() < GameValueManager.Instance.GetValue(GameValueManager.GameValueType.AdCoinShopMinLevel).Value)
			return false;

		if (UserStatusManager.Instance.GetAccumulateLogin() < GameValueManager.Instance.GetValue(GameValueManager.GameValueType.AdCoinShopMinAccumatedLoginDays).Value)
			return false;

		int shopLimit;
		if (UserStatusManager.Instance.GetIAPCount() == 0)
			shopLimit = GameValueManager.Instance.GetValue(GameValueManager.GameValueType.AdCoinShopNonePaidLimitNum).Value;
		else
			shopLimit = GameValueManager.Instance.GetValue(GameValueManager.GameValueType.AdCoinShopPaidLimitNum).Value;

		if (UserStatusManager.Instance.GetAdCoinShopTime() >= shopLimit)
			return false;

		DateTime lastShopTime;
		DateTime minDateTime = DateTime.MinValue;
		lastShopTime = minDateTime.AddTicks(UserStatusManager.Instance.GetAdCoinShopTick()).AddMinutes(GameValueManager.Instance.GetValue(GameValueManager.GameValueType.AdCoinShopAvailableTime).Value);
		if (lastShopTime.CompareTo(System.DateTime.Now) > 0)
			return false;

		return true;
	}

	void OnAdCoinShopFinishEvent(AdCoinShopFinishEvent e)
	{
        bool bShowAdGroup = CanWatchAd();
        adGroup.SetActive(bShowAdGroup);
        if (bShowAdGroup)
        {
            Singleton<BIUtility>.Instance.PreWatchAd("coin_empty");
        }
    }

	public void OnPressQuestionMark()
	{
		CitrusEventManager.instance.Raise(new ShowWeeklyCardSaleEvent(UIWeeklyCardSaleView.ViewMode.WeeklyCard));
	}

	void OnCardRewardPostCloseEvent(CardRewardPostCloseEvent e)
	{
		CommonPopupClose();
	}

	void OnCloseUnlimitedViewEvent(CloseUnlimitedViewEvent e)
	{
		CommonPopupClose();
	}
}
