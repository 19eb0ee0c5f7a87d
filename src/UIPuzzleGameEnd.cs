/*
 * End-of-level view that shows the stars won, the score and a star-achievement bar with a treasure
 * chest, then sends the player onward. Start reads mOriStar, which SetWin stores, so SetWin is
 * expected to run first; otherwise mOriStar is 0 and all of this level's stars count as new. Start
 * draws the bar at its base. An UpdateStarInfoEvent then adds the new stars with an animated fill
 * that Update copies into StarBar, and reaching the next threshold makes the chest appear. Opening
 * the chest redraws the bar from the saved totals and shows Next, whose handler runs NextLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;
using System;
using CitrusFramework;

public class UIPuzzleGameEnd : UIMoveAnimationView
{
	[SerializeField]
	private GameObject Win;
	[SerializeField]
	private GameObject Quit;

    [SerializeField]
    private Button Next;

    // win page star
    [SerializeField]
    private Animator StarAnimator;

	[SerializeField]
	private Image StarBar;

	[SerializeField]
	private Text StarText;

	[SerializeField]
	private Animator TreasureBox;

	[SerializeField]
	private Image Gift;

	[SerializeField]
	private Sprite[] GiftSprites;

	[SerializeField]
	private Button TreasureBoxButton;

	[SerializeField]
	private AudioClip SFXAppear;

	[SerializeField]
	private AudioClip SFXOpen;

    public Text levelNum;
    public PoppingScore  finalScore;
    public RectTransform rankGrid;
    public GameObject userRankPrefab;
    public GameObject facebookGroup;
    public GameObject nonFacebookGroup;
    public List<RectTransform> locators;
    public GameObject rankTitle;
    public Text earning;
	/// <summary>
	/// Stars of this play, set by ShowStars.
	/// </summary>
	private int starCount;
    private bool bOldScore;
    /// <summary>
    /// Saved stars for this level before this play; every new-star count is measured above it and
    /// clamped at 0.
    /// </summary>
    private int mOriStar;
    private bool bShowShare = false;

	/// <summary>
	/// Animated percentage from 0 to 100 for StarBar; Update reads it every frame.
	/// </summary>
	GrowingNumber mStarBarNumber;

	/// <summary>
	/// Replaces the serialized StarAnimator with a theme star prefab from path "theme/" plus the
	/// lowercased theme type. The Classic theme, or a theme without that asset, falls back to
	/// Classic/GameEndStar from Resources.
	/// </summary>
	private void Awake()
	{
		string type = UserStatusManager.Instance.GetCurrentThemeType();
		GameObject prefab = null;
		if (type != "Classic")
		{
			prefab = CitrusFramework.Singleton<GameAssetManager>.Instance.LoadTheme<GameObject>("theme/" + type.ToLower(), "GameEndStar");
		}

		if (prefab == null)
		{
			prefab = Resources.Load<GameObject>("Classic/GameEndStar");
		}

		GameObject item = GameObject.Instantiate(prefab, enterAnimation.transform, false) as GameObject;
		// Sibling index 1 places the stars second among enterAnimation's children, which sets
		// their draw order there.
		item.transform.SetSiblingIndex(1);
		StarAnimator = item.GetComponent<Animator>();
	}

	// Use this for initialization
	void Start()
	{
		// Restarts the button's tween, moves on, then calls ToggleButtonActive(false) as Close
		// does.
		Next.onClick
			.AddListener(() => {
				Next.GetComponent<DOTweenAnimation>().DORestart();
				NextLevel();
				ToggleButtonActive(false);
			});

		// GrowingNumber must sit on this same GameObject, since Update and UpdateStarInfo both use
		// it.
		mStarBarNumber = GetComponent<GrowingNumber>();

		// Example with thresholds [10, 25, 45]: a saved total of 26, 3 stars this play and
		// mOriStar 0 give base 23 (step 0) against 26 (step 1), so Next is hidden; a saved total
		// of 27 with mOriStar 1 gives 25 and 27, both step 1, so Next stays.
		int starCount = GameMain.Instance.Level.GetStarsNum();
		int starProgress = UserDataManager.Instance.LevelDataSave.GetLevelStarCount(0, GameLevelManager.Instance.GetLevelCount());
        // If this level's stars above the saved ones crossed an achievement threshold, Next stays
        // hidden until the chest is opened.
        if(GetAchivementId(starProgress) != GetAchivementId(starProgress - Mathf.Max(starCount - mOriStar, 0)))
        {
            Next.gameObject.SetActive(false);
        }
        // Draws the bar at its base without animation; the new stars come later through
        // OnUpdateStarInfoEvent.
        UpdateStarInfo(0, false);

		// The chest opens only once because the listener removes itself. The bar is then redrawn
		// from the saved total with this level's stars included, which moves it into the next
		// step.
		TreasureBoxButton.onClick
			.AddListener(() => {
				TreasureBox.SetTrigger("open");
				CitrusFramework.Singleton<GameSoundManager>.Instance.Play(SFXOpen, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
                Next.gameObject.SetActive(true);

				TreasureBoxButton.onClick.RemoveAllListeners();
				UpdateStarInfo(0, true);
			});
	}

	/// <summary>
	/// Paired with OnDisable so the view only reacts to events while enabled.
	/// </summary>
	private void OnEnable()
	{
		CitrusEventManager.instance.AddListener<FacebookLogInEvent>(OnFacebookLogInEvent);

		CitrusEventManager.instance.AddListener<UpdateStarInfoEvent>(OnUpdateStarInfoEvent);
	}

	private void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<FacebookLogInEvent>(OnFacebookLogInEvent);

		CitrusEventManager.instance.RemoveListener<UpdateStarInfoEvent>(OnUpdateStarInfoEvent);
	}

    /// <summary>
    /// oriStar is the level's saved stars before this win. When there were some, CheckGoToNext
    /// later leaves the level unadvanced and without a popup.
    /// </summary>
    public void SetWin(bool isWin,int score,List<KeyValuePair<GameDataItem, int>> itemList, int starNum, int oriStar)
    {
        bOldScore = oriStar > 0;
        mOriStar = oriStar;
        
        CitrusFramework.Singleton<BIUtility>.Instance.CompleteGame(GameMain.Instance.Level.GameScore,
            GameMain.Instance.Level.GetStarsNum(),
            GameMain.Instance.nPlusFiveCount,
            GameMain.Instance.nHammerUseCount,
            GameMain.Instance.Level.PlayerRoundCounter,
            GameMain.Instance.fTotalIAP, 
            GameMain.Instance.fTotalCoinCost, 
            bOldScore);

        int levelLast = UserStatusManager.Instance.GetLastVisitedLevel();

        levelNum.text = "LEVEL " + levelLast.ToString();
        Win.SetActive(isWin);
        // On a loss Next is hidden; in this class only the chest button turns it on again.
        if(!isWin)
        {
            Next.gameObject.SetActive(false);
        }
    }

    public override void Show()
    {
        base.Show();
		ShowStars();

		CitrusFramework.Singleton<BIUtility>.Instance.UpdateProfile();
	}

	public override void Close()
	{
		base.Close();

		ToggleButtonActive(false);
	}

	public override void PostClose()
	{
		base.PostClose();
	}

	public void StartPoppingScore()
	{
        finalScore.StartPopping();
    }

    public override void PostShow()
    {
        base.PostShow();

        if (Win)
		{
			GameTutorialMain.Instance.CheckTutorialToggleFinishLevel(UserStatusManager.Instance.GetLastVisitedLevel());

			StartPoppingScore();
		}
    }

	/// <summary>
	/// Any count other than 2 or 3, including 0, plays the "One" trigger. UIStarSound must be on
	/// the star prefab's object.
	/// </summary>
	void ShowStars()
	{
		starCount = GameMain.Instance.Level.GetStarsNum();
		StarAnimator.GetComponent<UIStarSound>().SetStarCount(starCount);
		string starAnimaName = "One";
		if (starCount == 2)
		{
			starAnimaName = "Two";
		}
		else if (starCount == 3)
		{
			starAnimaName = "Three";
		}

		StarAnimator.SetTrigger(starAnimaName);
	}

    /// <summary>
    /// Marks advancement with bShowPopup false, unlike the final branch of NextLevel.
    /// </summary>
    public void QuitLevel()
    {
        if(!CheckShare())
        {
            GameMain.Instance.Quit(true);
        }
        CheckGoToNext(false);
    }

    public void ResetLevel()
    {
        // Close runs now and ResetGame runs 0.8 s later through UnityTimer, keyed to this
        // component.
        CitrusFramework.Singleton<UnityTimer>.Instance.StartTimer(this, 0.8f, GameMain.Instance.ResetGame);
        Close();
    }

    /// <summary>
    /// At most one prompt runs per press, checked in this order: rating, remove-ads, weekly card
    /// sale, Facebook connect, Facebook like. A prompt branch turns off the level-start ad, closes
    /// this view and runs its coroutine on GameMain rather than on this closing view. Those
    /// branches skip CheckGoToNext and BIUtility.StartGame, which run only when no prompt applies.
    /// </summary>
    public void NextLevel()
    {
        CitrusFramework.Singleton<AdsUtility>.Instance.UpdateBannerInfo();

		GameTutorialMain.Instance.CheckIsTutorialBtn(1);

		int clearLevel = UserStatusManager.Instance.GetClearedLevel();

        // The card sale below needs this value from CalculateTheDayAfterTick, counted from the
        // weekly card tick, to be over 7.
        long weelybuyElapsed = GameUtility.CalculateTheDayAfterTick(UserStatusManager.Instance.GetWeeklyCardTick(), UnbiasedTime.Instance.Now());

        if (UserStatusManager.Instance.GetRatingTime() <= 0 && GameArrayManager.Instance.NeedRatingInLevel(clearLevel))
        {
            CitrusFramework.Singleton<AdsUtility>.Instance.bCanWatchLevelStart = false;

            Close();

            GameMain.Instance.StartCoroutine(GameMain.Instance.crRating());
        }
        else if(GameArrayManager.Instance.NeedNoAdsInLevel(clearLevel) && UserStatusManager.Instance.GetIAPCount() == 0)
        {
            CitrusFramework.Singleton<AdsUtility>.Instance.bCanWatchLevelStart = false;

            Close();

            GameMain.Instance.StartCoroutine(GameMain.Instance.crRemoveAds());
        }
        else if (GameArrayManager.Instance.NeedCardSaleInLevel(clearLevel) && weelybuyElapsed > 7)
        {
            CitrusFramework.Singleton<AdsUtility>.Instance.bCanWatchLevelStart = false;

            Close();

            GameMain.Instance.StartCoroutine(GameMain.Instance.crCardSale());
        }
        else if(GameArrayManager.Instance.NeedFBInLevel(clearLevel) && FB.IsLoggedIn == false && UserStatusManager.Instance.GetFacebookReward() == 0 && !GameLevelManager.Instance.HaveSeenFBConnect)
        {
			// Setting the flag first makes this prompt show at most once while GameLevelManager
			// keeps HaveSeenFBConnect.
			GameLevelManager.Instance.HaveSeenFBConnect = true;
			CitrusFramework.Singleton<AdsUtility>.Instance.bCanWatchLevelStart = false;

            Close();
            
			GameMain.Instance.StartCoroutine(GameMain.Instance.crFBTrigger());
		}
        else if (UserStatusManager.Instance.GetFBLikeTime() <= 0 && GameArrayManager.Instance.NeedFBLikeInLevel(clearLevel))
        {
            CitrusFramework.Singleton<AdsUtility>.Instance.bCanWatchLevelStart = false;

            Close();

			GameMain.Instance.StartCoroutine(GameMain.Instance.crFBLiking());
        }
        else
		{
			if (!CheckShare())
            {
                GameMain.Instance.Quit(true);
            }

			CheckGoToNext(true);

			CitrusFramework.Singleton<BIUtility>.Instance.StartGame();
        }
	}

    /// <summary>
    /// Acts only when the last visited level equals the cleared level and is below the level count;
    /// otherwise both flags keep their values. For example, a replay where the level already had
    /// saved stars sets both GoToNextLevel and ShowPopup to false.
    /// </summary>
    public void CheckGoToNext(bool bShowPopup)
    {
		int last = UserStatusManager.Instance.GetLastVisitedLevel();
		if (last == UserStatusManager.Instance.GetClearedLevel() && last < GameLevelManager.Instance.GetLevelCount())
		{
            GameLevelManager.Instance.GoToNextLevel = !bOldScore;
            GameLevelManager.Instance.ShowPopup = bShowPopup && !bOldScore;
        }
    }

    bool CheckShare()
    {
        return false;
    }

    public void UpdateRank(List<FriendScore> scoreList)
    {
    }

    /// <summary>
    /// Fills rankGrid with one entry per frame, since a yielded int waits one frame. The first
    /// currentCount children are reactivated and reused, and later entries are instantiated from
    /// userRankPrefab. Ranks start at 1, and the last entry is flagged.
    /// </summary>
    IEnumerator crUpdateRank(List<FriendScore> scoreList, int currentCount)
    {
        for (int i=0; i<scoreList.Count; i++)
        {
            yield return 5;

            UIRankUser rankUser = null;
            if (i < currentCount)
            {
                GameObject item = rankGrid.GetChild(i).gameObject;
                item.SetActive(true);
                rankUser = item.GetComponent<UIRankUser>();
            }
            else
            {
                GameObject item = GameObject.Instantiate<GameObject>(userRankPrefab);
                item.transform.SetParent(rankGrid.transform, false);
                rankUser = item.GetComponent<UIRankUser>();
            }
            rankUser.UpdateInformation(scoreList[i], i + 1, i + 1 == scoreList.Count);
        }
    }

    public void LogInFacebook()
    {
        CitrusFramework.Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.None);
    }

    void OnFacebookLogInEvent(FacebookLogInEvent e)
    {
    }

    public override bool IfShowOpenSound()
    {
        return false;
    }

	#region star-achivement

	void Update()
	{
		// fillAmount takes 0 to 1, so the 0 to 100 percent is divided by 100.
		StarBar.fillAmount = mStarBarNumber.GetCurrent() / 100f;
		
	}

	/// <summary>
	/// Total stars minus this level's stars above the saved ones, i.e. the count before this play.
	/// </summary>
	private int GetStarBeforeLevel()
	{
		return UserDataManager.Instance.LevelDataSave.GetLevelStarCount(0, GameLevelManager.Instance.GetLevelCount()) - Mathf.Max(GameMain.Instance.Level.GetStarsNum() - mOriStar, 0);
	}

	/// <summary>
	/// Index of the last threshold reached, -1 if below the first. Thresholds [10, 25, 45]: 9 gives
	/// -1, 10 gives 0, 30 gives 1, and 45 or more stays on the last step, 1, so that id+1 is always
	/// an entry. Needs StarLevel ascending.
	/// </summary>
	private int GetAchivementId(int currentStar)
    {
        GameDataAchievement gameDataAchievement = GameAchievementManager.Instance.AchievementDic[0] as GameDataAchievement;
        int id = -1;
        for (; id + 2 < gameDataAchievement.Achievement.StarLevel.Count; id++)
        {
            if (gameDataAchievement.Achievement.StarLevel[id + 1] > currentStar)
            {
                break;
            }
        }

        return id;
    }
    /// <summary>
    /// Size of the step being filled: the gap between thresholds id and id+1, or the first
    /// threshold when none is reached. With [10, 25, 45], 5 gives 10, 12 gives 15, and both 30 and
    /// 60 give 20. It is a divisor in UpdateStarInfo, so StarLevel[0] must be above 0 and the
    /// thresholds must rise.
    /// </summary>
    private int GetCurrentStarStep(int currentStar)
    {
        GameDataAchievement gameDataAchievement = GameAchievementManager.Instance.AchievementDic[0] as GameDataAchievement;
        int id = GetAchivementId(currentStar);

        return id >= 0 ? (gameDataAchievement.Achievement.StarLevel[id + 1] - gameDataAchievement.Achievement.StarLevel[id]) : (gameDataAchievement.Achievement.StarLevel[0]);
    }
    /// <summary>
    /// Returns currentStar minus the last reached threshold (0 below the first), plus levelStar.
    /// With [10, 25, 45], 23 and 3 give 23 - 10 + 3 = 16.
    /// </summary>
    private int GetCurrentStarOverAchivement(int currentStar, int levelStar)
    {
        GameDataAchievement gameDataAchievement = GameAchievementManager.Instance.AchievementDic[0] as GameDataAchievement;
        int id = GetAchivementId(currentStar);

        int offset = id >= 0 ? (gameDataAchievement.Achievement.StarLevel[id]) : 0;
        return currentStar - offset + levelStar;
    }

	/// <summary>
	/// Forwards the star count and chest state that the event carries.
	/// </summary>
	private void OnUpdateStarInfoEvent(UpdateStarInfoEvent e)
	{
		UpdateStarInfo(e.starCount, e.bPostTreasure);
	}
    
    /// <summary>
    /// starCount is how many of this level's stars are lit; those above the saved ones are added on
    /// top of the base. 0 sets the bar instantly, non-zero animates it.
    /// </summary>
    public void UpdateStarInfo(int starCount, bool isPostTeasure)
    {
		int levelStar = GameMain.Instance.Level.GetStarsNum();
		int starProgress = UserDataManager.Instance.LevelDataSave.GetLevelStarCount(0, GameLevelManager.Instance.GetLevelCount());

		// Before the chest opens, the base excludes this level's stars above the saved ones so they
		// can be added one by one.
		int currentStar = isPostTeasure ? starProgress : (starProgress - Mathf.Max(levelStar - mOriStar, 0));
		
		// Example with thresholds [10, 25, 45], saved total 26, level stars 3, mOriStar 0 and
		// starCount 3 before the chest: base 23, step 15, over 16, text 16/15, percent 1600 / 15 =
		// 106 capped to 100, and the chest appears. After opening: base 26, step 20, over 1, text
		// 1/20, percent 5.
		int totalStar = GetCurrentStarStep(currentStar);
		int overStar = GetCurrentStarOverAchivement(currentStar, Mathf.Max(starCount - mOriStar, 0));
		
        StarText.text = overStar.ToString() + "/" +totalStar.ToString();
		// Integer percent. overStar can pass totalStar, as with 16/15, hence the cap at 100.
		int percent = 100 * overStar / totalStar;
		if (percent > 100)
		{
			percent = 100;
		}

		if (starCount != 0)
		{
			mStarBarNumber.AddTo(percent);
		}
		else
		{
			mStarBarNumber.Set(percent);
		}

		// The step must be full and starCount must equal the level's stars, so calls with a
		// smaller starCount never make the chest appear.
		if (overStar >= totalStar && starCount == levelStar)
		{
			TreasureBox.SetTrigger("Appear");
			CitrusFramework.Singleton<GameSoundManager>.Instance.Play(SFXAppear, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
		}
		
		// get award 
		GameDataAchievement gameDataAchievement = GameAchievementManager.Instance.AchievementDic[0] as GameDataAchievement;
		int id = GetAchivementId(currentStar);
		if(id >= 0)
		{
			int type = gameDataAchievement.Achievement.RewardType[id];
			int spriteType;

			// RewardType values 1, 401 and 4 map to sprites 0, 1 and 2. Any other type uses sprite
			// 3, whose amount gets an "h" suffix, so GiftSprites needs at least four entries.
			if(type == 1)
			{
				spriteType = 0;
			}
			else if (type == 401)
			{
				spriteType = 1;
			}
			else if (type == 4)
			{
				spriteType = 2;
			}
			else
			{
				spriteType = 3;
			}

			Gift.sprite = GiftSprites[spriteType];
			Gift.SetNativeSize();
			if (spriteType != 3)
			{
				Gift.GetComponentInChildren<Text>().text = "x" + gameDataAchievement.Achievement.DiamondLevel[id].ToString();
			}
			else
			{
				Gift.GetComponentInChildren<Text>().text = "x" + gameDataAchievement.Achievement.DiamondLevel[id].ToString() + "h";
			}

		}
	}
	#endregion
}
