using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// The world map scene: the planet list, the level buttons of one world, the player's icon and
/// the map's popups. A world stays locked until UnlockNextWorld; the popups open as the other
/// scenes open theirs.
/// </summary>
public class GameMenuMain : UnitySceneWithCommonPopups
{
    // Seconds the cloud covers the screen while the map switches between planets and worlds.
    private const float CloudTime = 1f;
    // Screen height between two level buttons of a planet (45 levels fit on the screen).
    private const float LevelStep = 40f;

    public Transform root;
    public UIMapHud mapHud;
    // The planet list (UIPlanetIndexView).
    public Transform PlanetIndex;
    // The level buttons of one world, built under LevelRoot from LevelPrefab (GameLevel).
    public GameObject WorldView;
    public Transform LevelRoot;
    public GameObject LevelPrefab;
    public UIPlayerIcon PlayerIcon;
    public Animator TransitionCloud;
    // Top image of a level button: cleared, open, locked.
    public List<Sprite> LevelSprites;
    // Stars image of a cleared level: one, two, three stars.
    public List<Sprite> LevelStarSprites;

    [HideInInspector]
    public bool bLockScreen = false;

    private static GameMenuMain mSelf;
    public static GameMenuMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = GameObject.FindObjectOfType<GameMenuMain>();
            }
            return mSelf;
        }
    }

    private int mSelectedLevel;

    #region UIs
    GameObject _loadLevelView;
    GameObject _mapRewardView;
    GameObject _unlockWorldView;
    GameObject _friendHelpView;
    GameObject _feedbackView;
    GameObject _skinCollectionView;
    GameObject _commonPopupView;
    GameObject _restoreLifeView;
    GameObject _diamondView;

    private GameObject LoadLevelView
    {
        get
        {
            if (_loadLevelView == null)
            {
                _loadLevelView = LoadView("UI/Menu/LoadLevelView");
            }
            return _loadLevelView;
        }
    }
    private GameObject MapRewardView
    {
        get
        {
            if (_mapRewardView == null)
            {
                _mapRewardView = LoadView("UI/Menu/MapRewardView");
            }
            return _mapRewardView;
        }
    }
    private GameObject UnlockWorldView
    {
        get
        {
            if (_unlockWorldView == null)
            {
                _unlockWorldView = LoadView("UI/Menu/UnlockWorldView");
            }
            return _unlockWorldView;
        }
    }
    private GameObject FriendHelpView
    {
        get
        {
            if (_friendHelpView == null || !PoolBoss.IsActive(_friendHelpView))
            {
                _friendHelpView = SpawnView("FriendHelpView");
            }
            return _friendHelpView;
        }
    }
    private GameObject FeedbackView
    {
        get
        {
            if (_feedbackView == null)
            {
                _feedbackView = LoadView("UI/Menu/FeedbackView");
            }
            return _feedbackView;
        }
    }
    private GameObject SkinCollectionView
    {
        get
        {
            if (_skinCollectionView == null)
            {
                _skinCollectionView = LoadView("UI/Menu/SkinCollectionView");
            }
            return _skinCollectionView;
        }
    }
    private GameObject CommonPopupView
    {
        get
        {
            if (_commonPopupView == null || !PoolBoss.IsActive(_commonPopupView))
            {
                _commonPopupView = SpawnView("CommonPopUpView");
            }
            return _commonPopupView;
        }
    }
    private GameObject RestoreLifeView
    {
        get
        {
            if (_restoreLifeView == null || !PoolBoss.IsActive(_restoreLifeView))
            {
                _restoreLifeView = SpawnView("RestoreLifeView");
            }
            return _restoreLifeView;
        }
    }
    private GameObject DiamondView
    {
        get
        {
            if (_diamondView == null || !PoolBoss.IsActive(_diamondView))
            {
                _diamondView = SpawnView("DiamondView");
            }
            return _diamondView;
        }
    }

    GameObject LoadView(string path)
    {
        GameObject obj = GameAssetManager.LoadGameObject(path, false);
        TransformUtility.SetParent(obj.transform, root, false);
        obj.SetActive(false);
        return obj;
    }

    GameObject SpawnView(string poolName)
    {
        GameObject obj = PoolManager.Spawn(poolName, Vector3.zero, Quaternion.identity).gameObject;
        TransformUtility.SetParent(obj.transform, root, false);
        return obj;
    }
    #endregion

    void Start()
    {
        StartCoroutine(crEnterMap());
    }

    /// <summary>
    /// Loads the game data first when the map is the first scene of the process (as the start
    /// scene does: bundles, GDE data, player state, the services), registers the map's pools, then opens on the
    /// world of the next level when a won level asked for its level view, else on the planet list,
    /// and runs the map's entry flow.
    /// </summary>
    IEnumerator crEnterMap()
    {
        bLockScreen = true;
        if (!GameAssetManager.Instance.IsDownloadEnd())
        {
            if (GameAssetManager.Instance.GetBundleLoadingState() == GameAssetManager.BundleLoadingState.None)
            {
                GameAssetManager.Instance.StartDownloading();
            }
            while (!GameAssetManager.Instance.IsDownloadEnd())
            {
                yield return null;
            }
            GDEDataManagerEx.InitData("assets/abbundlesource/gde_data");
            UserItemManager.Instance.ForceRefresh();
            UserStatusManager.Instance.RefreshStatus();
            NetworkHost.Instance.Init();
        }
        foreach (GameObject pool in Pools)
        {
            PoolManager.Init(pool);
        }
        bLockScreen = false;

        if (GameLevelManager.Instance.ShowPopup || GameLevelManager.Instance.GoToNextLevel)
        {
            ShowWorldWithIndex(GameLevelManager.Instance.ChangeLevelToPlanet(UserStatusManager.Instance.GetClearedLevel()));
        }
        else
        {
            ShowPlanetIndex();
        }
        StartCoroutine(crProcessWindowPostClose(true));
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ShowMessageEvent>(OnShowMessageEvent);
        CitrusEventManager.instance.AddListener<ShowRewardEvent>(OnShowRewardEvent);
        CitrusEventManager.instance.AddListener<ShowAskForStaminaEvent>(OnShowAskForStaminaEvent);
        CitrusEventManager.instance.AddListener<ShowDiamondEvent>(OnShowDiamondEvent);
        CitrusEventManager.instance.AddListener<ShowFeedbackEvent>(OnShowFeedbackEvent);
        CitrusEventManager.instance.AddListener<BlockUserInput>(OnBlockUserInput);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ShowMessageEvent>(OnShowMessageEvent);
        CitrusEventManager.instance.RemoveListener<ShowRewardEvent>(OnShowRewardEvent);
        CitrusEventManager.instance.RemoveListener<ShowAskForStaminaEvent>(OnShowAskForStaminaEvent);
        CitrusEventManager.instance.RemoveListener<ShowDiamondEvent>(OnShowDiamondEvent);
        CitrusEventManager.instance.RemoveListener<ShowFeedbackEvent>(OnShowFeedbackEvent);
        CitrusEventManager.instance.RemoveListener<BlockUserInput>(OnBlockUserInput);
    }

    void OnShowMessageEvent(ShowMessageEvent e)
    {
        CommonPopupView.GetComponent<UICommonPopup>().ShowText(e.message, e.extra);
    }

    void OnShowRewardEvent(ShowRewardEvent e)
    {
        ShowRewards(e.ItemIds, e.ItemCounts, 0);
    }

    void OnShowAskForStaminaEvent(ShowAskForStaminaEvent e)
    {
        ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.AskForStamina, 0);
    }

    void OnShowDiamondEvent(ShowDiamondEvent e)
    {
        DiamondView.GetComponent<UIDiamondView>().CommonPopupShow(false, null);
    }

    void OnShowFeedbackEvent(ShowFeedbackEvent e)
    {
        ShowFeedback();
    }

    // Blocked input locks the level buttons and the side menu like the map's own moves do.
    void OnBlockUserInput(BlockUserInput e)
    {
        bLockScreen = e.bBlockInput;
    }

    #region map
    /// <summary>
    /// Shows the level buttons of a planet's world: one GameLevel for each level that the planet
    /// holds.
    /// </summary>
    public void ShowWorldWithIndex(int index)
    {
        PlanetIndex.gameObject.SetActive(false);
        WorldView.SetActive(true);

        TransformUtility.KillChildren(LevelRoot);
        int count = GameLevelManager.Instance.GetLevelCount();
        int slot = 0;
        for (int id = 1; id <= count; ++id)
        {
            if (GameLevelManager.Instance.ChangeLevelToPlanet(id - 1) != index)
            {
                continue;
            }
            GameObject obj = Instantiate(LevelPrefab) as GameObject;
            obj.name = "Level" + id;
            obj.transform.SetParent(LevelRoot, false);
            // The planet's levels climb the screen from its bottom, one step apart.
            obj.transform.localPosition = new Vector3(0f, LevelStep * ++slot, 0f);
            obj.GetComponent<GameLevel>().Refresh(id);
        }
    }

    // Back from a world to the planet list.
    public void ShowPlanetIndex()
    {
        WorldView.SetActive(false);
        PlanetIndex.gameObject.SetActive(true);
    }

    public void PlayTransitionCloud()
    {
        TransitionCloud.gameObject.SetActive(true);
        TransitionCloud.SetTrigger("Play");
        UnityTimer.Start(this, CloudTime, () =>
        {
            TransitionCloud.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// True when the level after clearLevel opens a planet that is still locked (the rule
    /// UIPlanet greys planets by) and whose first world asks for stars to be unlocked.
    /// </summary>
    public bool NeedUnlockEnteringMap(int clearLevel)
    {
        int nextLevel = clearLevel + 1;
        if (nextLevel > GameLevelManager.Instance.GetLevelCount())
        {
            return false;
        }
        int world = FirstWorldAfter(clearLevel);
        if (world < UserStatusManager.Instance.GetUnlockWorld() + 3)
        {
            return false;
        }
        return GameLevelManager.Instance.GetDeblockingData(world).UnlockLevelStars > 0;
    }

    /// <summary>
    /// Opens the planet of the player's next level: it is stored as unlocked, its planet loses its
    /// grey, and the map shows its world.
    /// </summary>
    public void UnlockNextWorld()
    {
        int cleared = UserStatusManager.Instance.GetClearedLevel();
        int planet = GameLevelManager.Instance.ChangeLevelToPlanet(cleared);
        UserStatusManager.Instance.SetUnlockWorld(FirstWorldAfter(cleared));
        CitrusEventManager.instance.Raise(new RemoveGreyScaleEvent(planet));

        PlayTransitionCloud();
        UnityTimer.Start(this, CloudTime * 0.4f, () =>
        {
            ShowWorldWithIndex(planet);
        });
    }

    // The worlds before the planet of the level after clearLevel: the index (from 0) of its
    // first world.
    int FirstWorldAfter(int clearLevel)
    {
        int planet = GameLevelManager.Instance.ChangeLevelToPlanet(clearLevel);
        return GameLevelManager.Instance.MaxWorldOnPlanet(planet - 1);
    }

    /// <summary>
    /// Cleared levels, the open next level and locked levels each have their own image; the next
    /// level stays locked-looking while the icon has still to move there or its world is locked.
    /// </summary>
    public Sprite GetLevelSprite(int levelId)
    {
        int cleared = UserStatusManager.Instance.GetClearedLevel();
        if (levelId <= cleared)
        {
            return LevelSprites[0];
        }
        if (levelId == cleared + 1 && !GameLevelManager.Instance.GoToNextLevel && !NeedUnlockEnteringMap(cleared))
        {
            return LevelSprites[1];
        }
        return LevelSprites[2];
    }

    public Sprite GetlevelStarSprite(int starNum)
    {
        // One to three stars; more than the sprites hold shows the last one.
        int index = starNum < 1 ? 0 : starNum - 1;
        if (index >= LevelStarSprites.Count)
        {
            index = LevelStarSprites.Count - 1;
        }
        return LevelStarSprites[index];
    }

    GameLevel FindLevel(int levelId)
    {
        foreach (GameLevel level in LevelRoot.GetComponentsInChildren<GameLevel>(true))
        {
            if (level.Id == levelId)
            {
                return level;
            }
        }
        return null;
    }

    /// <summary>
    /// Goes on with the map after one of its windows closes, or, with bEnterMap, as the map opens:
    /// on entry the icon walks to the next level after a win and the unlock view offers a locked
    /// next world; then the level view of the next level opens if a won level asked for it.
    /// Nothing happens while the screen is locked or a message is up.
    /// </summary>
    public IEnumerator crProcessWindowPostClose(bool bEnterMap)
    {
        // Lets the closing window finish its own close handlers first.
        yield return null;
        if (bLockScreen || HaveMessage())
        {
            yield break;
        }

        int cleared = UserStatusManager.Instance.GetClearedLevel();
        if (bEnterMap && GameLevelManager.Instance.GoToNextLevel)
        {
            GameLevel from = FindLevel(cleared);
            GameLevel to = FindLevel(cleared + 1);
            if (from != null && to != null)
            {
                PlayerIcon.InitCharacter();
                Vector3 ahead = to.transform.position * 2f - from.transform.position;
                PlayerIcon.GoTo(to.transform.position, ahead, (bLock) =>
                {
                    bLockScreen = bLock;
                });
                while (bLockScreen)
                {
                    yield return null;
                }
            }
        }

        if (bEnterMap && NeedUnlockEnteringMap(cleared))
        {
            ShowUnlockWorldView(FirstWorldAfter(cleared) - 2);
            yield break;
        }

        if (GameLevelManager.Instance.ShowPopup)
        {
            GameLevelManager.Instance.ShowPopup = false;
            GameLevel next = FindLevel(cleared + 1);
            if (next != null)
            {
                ShowLoadLevelView(next);
            }
        }
    }
    #endregion

    #region views
    /// <summary>
    /// The level view of a map level: its number, and its play button (OnStartLevel).
    /// </summary>
    public void ShowLoadLevelView(GameLevel level)
    {
        mSelectedLevel = level.Id;
        UIUtility.SetText(LoadLevelView.transform, level.Id.ToString());
        LoadLevelView.GetComponent<UIMoveAnimationView>().Show();
    }

    /// <summary>
    /// Play button of the level view: with a life (or unlimited lives) the chosen level loads,
    /// else the restore-life view opens.
    /// </summary>
    public void OnStartLevel()
    {
        int livePieceCost = GameValueManager.Instance.GetValue(34).Value;
        if (!UserStatusManager.Instance.HaveUnlimitedStamina() && UserItemManager.Instance.GetCount(4) < livePieceCost)
        {
            UIRestoreLifeView view = RestoreLifeView.GetComponent<UIRestoreLifeView>();
            view.CommonPopupShow(false, null);
            view.Setup(true);
            view.SetLocation("map_page");
            return;
        }
        bLockScreen = true;
        LoadLevelView.GetComponent<UIMoveAnimationView>().Close();
        UserStatusManager.Instance.SetLastVisitedLevel(mSelectedLevel);
        BIUtility.Instance.StartGame(0);
        UILoadLevelManager.LoadLevle(GetFaderLayer(), true);
    }

    /// <summary>
    /// The reward view of a map level, titled with the level's number.
    /// </summary>
    public void ShowMapRewardView(int id)
    {
        UIUtility.SetText(MapRewardView.transform, id.ToString());
        MapRewardView.GetComponent<UIMoveAnimationView>().Show();
    }

    public void ShowMessage(string message)
    {
        CommonPopupView.GetComponent<UICommonPopup>().ShowText(message, null);
    }

    public void ShowUnlockWorldView(int worldIndex)
    {
        UIUnlockWorldView view = UnlockWorldView.GetComponent<UIUnlockWorldView>();
        view.UpdateWithWorld(worldIndex);
        view.Show();
    }

    public void ShowFriendHelpView(UIFriendHelpView.FriendHelpMode mode, int worldIndex = 0)
    {
        UIFriendHelpView view = FriendHelpView.GetComponent<UIFriendHelpView>();
        view.UpdateWithMode(mode, worldIndex);
        view.CommonPopupShow(false, null);
    }

    public void ShowFeedback()
    {
        FeedbackView.GetComponent<UIFeedback>().Show();
    }

    public override void ShowSkinCollection(int petId)
    {
        SkinCollectionView.GetComponent<UISkinCollectionView>().UpdateInformation(petId);
    }

    public override bool HaveSkinCollection()
    {
        return SkinCollectionView.activeInHierarchy;
    }

    public override void ShowRewards(List<int> Items, List<int> Count, int tipIndex = 0)
    {
        CommonPopupView.GetComponent<UICommonPopup>().ShowReward(Items, Count, tipIndex);
    }

    /// <summary>
    /// Checks the cached popup directly, so asking does not spawn it.
    /// </summary>
    public override bool HaveMessage()
    {
        return _commonPopupView != null && PoolBoss.IsActive(_commonPopupView);
    }
    #endregion
}
