/*
 * Runs one puzzle level scene. Awake registers spawn pools, and Start calls Reset, which clears
 * the old board and has StartGame build a new one from the level data, charge the entry cost and
 * bind the target counters. Update then steps a State machine from Starting through Running,
 * Ending, the two last-bonus phases and GameOver, deciding win or loss and granting rewards;
 * Reseting and Leave hand off to LeaveScene to choose the next scene. Board code reaches the
 * object through Instance and reports pops, moves, target progress and flying nodes back through
 * small forwarding methods. Popup views are created lazily by properties, either spawned from a
 * pool or loaded once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using DG.Tweening;
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;

public class GameMain : UnitySceneWithCommonPopups
{
    //Values
    private int mFlyingTargetingNode = 0;
    /// <summary>
    /// Current interval in seconds between two last-bonus items. Reset sets it to
    /// LastBonusStartSpeed, and each placed item lowers it by LastBonusAcc, never below
    /// LastBonusEndSpeed.
    /// </summary>
    private float mLastBonusSpeed = 0f;
    /// <summary>
    /// Seconds since the last bonus item was placed. It grows every frame in the LastBonusStart
    /// state and returns to 0 only when CreateALastBouns succeeds.
    /// </summary>
    protected float mLastBounsSPCounter = 0f; //For speed
    /// <summary>
    /// Seconds since an auto pop was last scheduled in the InLastBouns state. Update compares it
    /// against LastBounsLaunchingSpeed before scheduling more pops.
    /// </summary>
    protected float mLastBonusLaunchingCounter = 0f;
    #region Audios

    public AudioClip SFXNormalEliminate;
    public AudioClip SFXErrorEliminate;
    public AudioClip SFXMerge;
    public AudioClip SFXWin;
    public AudioClip SFXRainbowGife;
    public AudioClip SFXLose;
    /// <summary>
    /// Indexed by the running combo level in PlayComboSFX. Any level past the end reuses the last
    /// clip, so the array needs at least one entry before a combo sound can play.
    /// </summary>
    public AudioClip[] SFXCombo;
    public AudioClip LastBonusSFX;
    [SerializeField] private AudioClip SFXShowShuffle;
    [SerializeField] private AudioClip SFXDoShuffle;
    public AudioClip BeltSFX;
    public AudioClip ComposintSFX;
    public AudioClip SFXComboJumping;
    public AudioClip SFXCharaSkillClicked;
    public AudioClip SFXCharaSkillCancel;
    public AudioClip SFXCharaWinFly;
    public AudioClip SFXLanding;
    public AudioClip SFXHitCounterTarget;
    public AudioClip SFXNodeDropDone;
    public AudioClip SFXItemMerge;
    #endregion
    #region Assets
    public GameObject PuzzleBlockPrefeb;
    public GameObject PuzzleCounterPrefeb;
    public GameObject PuzzleCounterTopPrefeb;
    #endregion

    /// <summary>
    /// Cache behind Instance. It is filled on first access by a scene search.
    /// </summary>
    private static GameMain mSelf;

    public Transform PuzzleSceneRoot;
    public Transform TopGenerationRoot;
    public Transform PuzzleCounterRoot;
    public Transform PuzzleItems;
    public Transform PanBelowLayer;
    public Transform PanLayer;
    public Transform PanUpperLayer;
    public UIAllyCD AllyCD;
    public Transform NodeMoveRoot;
    public Transform NodeLayer;
    public Transform NodeMidLayer;
    public Transform NodeUpperLayer;
    public Transform OverLay;
    public Transform OverlayUpperLayer;
    public Transform TopLayer;
    public Transform MenuPopUpLayer;
    public Transform UltraTopLayer;
    public UIPuzzleGameEnd PuzzleGameEndUI;
    public UIFailView PuzzleGameFail;
    public UILoadLevelView LoadLevelView;
    public UIPuzzleGamePause pauselView;
    public UIPlusStepView PlusStepView;
    public UIPuzzleHub puzzleHub;
    public UIBattleItemView battleItemView;
    public UIShareView shareView;
    public UIShareView passFriendShareView;
    public UILottory LottoryView;
    public UISkinChooseView SkinChooseView;
    public GameObject GlobalMask;
    public PuzzleStars puzzleStars;
    public UIPlayerAdmire PlayerAdmire;
    public UIGameTargeting GameTargeting;
    public Image NodeMask;
    public TextAsset MapBytes;
    public Transform CharacterRoot;
    public string petPrefabName;
    [HideInInspector]
    public CharacterAnimControll PetInstance;
    public AnimationCurve FlyCurve;
    public AnimationCurve NodeSqueezing;
    public Transform LastBounsEffStartPoint;
    public AnimationCurve MergingItem;
    [SerializeField]
    private Image BGDarker;
    [SerializeField]
    private Image BGDarkerPan;
    [SerializeField]
    private RawImage BG;

    private bool bFreeSkin;
    /// <summary>
    /// Copied from GameLevelManager.FreeHammer in StartGame. The manager flag is then cleared, so a
    /// granted free use applies to one fresh game start only.
    /// </summary>
    [HideInInspector]
    public bool bFreeHammer;
    private bool bHaveUsedSkin;
    private bool bHaveUsedPlusFive;
    private bool bHaveUsedBattleItem;
    /// <summary>
    /// Passed negated to UIRestoreLifeView.Setup. While it is true, the restore-life popup is set
    /// up with its ad option turned off.
    /// </summary>
    [HideInInspector]
    public bool bRefuseRestoreByAd;
    /// <summary>
    /// When true, ShowGameFail shows no fail view even though the level was lost.
    /// </summary>
    [HideInInspector]
    public bool bEarlyQuit;

    /// <summary>
    /// Per-game statistics. ResetStatistic zeroes them only on a fresh start, not on a board
    /// change, and both the fail report and the finish report to BIUtility read them.
    /// </summary>
    public int nPlusFiveCount;
    public int nHammerUseCount;
    public float fTotalIAP;
    public float fTotalCoinCost;

    /// <summary>
    /// A new spawner is created on every StartGame, including board changes, so it never carries
    /// state from the previous board.
    /// </summary>
    [HideInInspector]
    public PuzzleGameSpawner mSpawner;

    /// <summary>
    /// Cache fields behind the popup properties below. Pooled views are spawned again whenever the
    /// cached object is no longer active in its pool. Views loaded through GameAssetManager are
    /// created once and reused while the object exists.
    /// </summary>
    private GameObject _leaveConfirmationView;
    private GameObject _chestView;
    private GameObject _confirmationView;
    private GameObject _finishAllLevelView;
    private GameObject _fbLikeView;
    private GameObject _diamondView;
    private GameObject _feedbackView;
    private GameObject _goldView;
    private GameObject _freeSkinView;
    private GameObject _friendHelpView;
    private GameObject _restoreLifeView;
    private GameObject _commonPopupView;
    private GameObject _blockInputView;
    private GameObject _achievementView;
    private GameObject _settingView;
    private GameObject _lottoryPreviewView;
    private GameObject _elementDetailView;
    private GameObject _skinCollectionView;
    private GameObject _ratingView;
    private GameObject _sunflowerWinView;
    private GameObject _sunflowerFailView;
    private GameObject _restoreTicketView;
    private GameObject _weeklyCardSaleView;
    private GameObject _fbConnectView;
    private GameObject _cardRewardView;
    private GameObject _noAdsView;
    private GameObject _themeGainView;
    private GameObject _rewardView;
    private GameObject _unlimitedView;

    /// <summary>
    /// Rewards granted by the win in InLastBouns, handed to PuzzleGameEndUI.SetWin for display.
    /// Reset sets it back to null.
    /// </summary>
    private List<KeyValuePair<GameDataItem, int>> mLevelRewardItems;

    public PuzzleGameLevel Level;
    /// <summary>
    /// Set by StartPicking and cleared by EndPicking. While State is Picking, OnPlayerPointerDown
    /// forwards taps to it instead of popping nodes.
    /// </summary>
    protected ScreenPicker mScreenPicker;

    [SerializeField]
    private AnimationCurve LastBonusCurve;
    [SerializeField]
    private GameObject LastBonusObj;
    [SerializeField]
    private GameObject RainbowGift;
    public UIPuzzlePallete UIPallete;
    /// <summary>
    /// Guards CheckCost so that the entry cost is taken only once until the next Reset clears the
    /// flag.
    /// </summary>
    private bool haveCostLife;
    /// <summary>
    /// Zeroed on each auto-play attempt and advanced by frame time while Running.
    /// </summary>
    protected float mAutoPlayCounter;
    /// <summary>
    /// Number of last-bonus items placed so far in this game. Each new item scores 400 more than
    /// the one before it.
    /// </summary>
    private int mLastBonusScoreCounter;
    public bool Force99Move;
    /// <summary>
    /// Seconds since the landing sound last played. Update adds frame time in every state, and
    /// PlayLandSFX plays only once it exceeds LandingThreashold, which throttles bursts of landings
    /// to one sound.
    /// </summary>
    private float mLandingSFXCD;

    public float LandingThreashold = 0.1f;
    public float GizmoScaler = 5f;
    public float PuzzleTimeScaler = 1f;
    public float FlyingDown = -10f;
    public float FlyingTime = 0.6f;
    public float FlyingStepTime = 0.05f;
    public float FlyingTimeMultiplier = 1f;
    public float NodeSqueezingTimeScaler = 1f;
    public int nodePanOffset = 25;
    public int DitherPanRadius = 50;
    public float NodeDropAcc = 500f;
    public float NodeDropMaxVel = 1000f;
    public float NodeStartVel = 500f;
    public float MergingItemDuration = 0.4f;
    public int PandaTolerance = 5;
    /// <summary>
    /// Edge sprites read by position in Awake. Keys "D" through "U" need at least 15 entries in
    /// exactly the order listed there.
    /// </summary>
    public List<Sprite> BlockEdgeArray = new List<Sprite>();
    [HideInInspector]
    public Dictionary<string, Sprite> BlockEdgeDic = new Dictionary<string, Sprite>();

    [HideInInspector]
    public GameState State = GameState.None;
    /// <summary>
    /// Last-bonus pacing. With the defaults 0.2, 0.1 and 0.02, items arrive after 0.2, 0.18, 0.16,
    /// 0.14, 0.12 and 0.10 seconds, then keep coming every 0.10 seconds until the moves run out.
    /// </summary>
    public float LastBonusStartSpeed = 0.2f;
    public float LastBonusEndSpeed = 0.1f;
    public float LastBonusAcc = 0.02f;
    public float LastBounsLaunchingSpeed = 0.1f;
    /// <summary>
    /// Any value of 1 or more overrides the saved level in GetCurrentLevel. Only 0 or less lets the
    /// saved progress choose the level.
    /// </summary>
    public int ForceLevel = 1;
    [Header("Mole Setting")]
    public int MoleLife = 2;
    public int AliveTurn = 3;
    public float ShuffleDitherDelay = 1f;
    [SerializeField]
    private float LastBonusHidePanDelay = 1f;
    [SerializeField]
    private float LastBonusToGameOverDelay = 3f;
    [SerializeField]
    private float CharaTableHideDelay = 2f;

    /// <summary>
    /// Finds the GameMain in the scene with FindObjectOfType on first access and caches it. It
    /// yields null when none exists. After the cached object is destroyed, Unity's overloaded null
    /// check makes the next access search again.
    /// </summary>
    public static GameMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = FindObjectOfType(typeof(GameMain)) as GameMain;
            }

            return mSelf;
        }
    }
    /// <summary>
    /// True for the four spice target kinds only. AlmostReachGoal uses it to apply its "exactly one
    /// left" rule.
    /// </summary>
    public bool IsSpiceType(TargetType type)
    {
        return (type == TargetType.Spice || type == TargetType.Spice2 || type == TargetType.Spice3 || type == TargetType.Spice4);
    }
    /// <summary>
    /// True for the six plain colours only. The Auto colour variants are not included, so
    /// AlmostReachGoal gives them the generic 1–3 rule.
    /// </summary>
    public bool IsNormalType(TargetType type)
    {
        return (type == TargetType.Red || type == TargetType.Orange || type == TargetType.Yellow || type == TargetType.Green || type == TargetType.Purple || type == TargetType.Blue);
    }
    /// <summary>
    /// Builds a prefab name from the node's type, and where needed its value, item kind, collection
    /// id or combo flag. In play mode it spawns that name from the pool; outside play mode it loads
    /// the prefab asset itself from Resources under "Puzzle/". Any combination no case covers
    /// leaves the name empty and falls back to "PuzzleNode". For example, Item with ItemType.All
    /// and Value Red gives "PuzzleNodeItemAllRed", while Dummy with Value Yellow matches nothing
    /// and gives "PuzzleNode".
    /// </summary>
    public GameObject LoadNode(PuzzleNodeInstance.NodeInitProp prop)
    {
        if (!CanLoadObject())
        {
            return null;
        }
        #region Get node name
        string name = string.Empty;
        switch (prop.Type)
        {
            // Collection ids 1–4 map to "PuzzleNodeSpice", then "Spice1" to "Spice3", so each
            // suffix is one less than the id. Other ids fall through to the generic name.
            case PuzzleNodeInstance.NodeType.DropCollect:
                switch (prop.CollectionId)
                {
                    case 1: name += "PuzzleNodeSpice"; break;
                    case 2: name += "PuzzleNodeSpice1"; break;
                    case 3: name += "PuzzleNodeSpice2"; break;
                    case 4: name += "PuzzleNodeSpice3"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.PopToCombo:
                switch (prop.Value)
                {
                    case PuzzleNodeInstance.NodeValue.Red: name += "PuzzleNodePopToComboRed"; break;
                    case PuzzleNodeInstance.NodeValue.Blue: name += "PuzzleNodePopToComboBlue"; break;
                    case PuzzleNodeInstance.NodeValue.Yellow: name += "PuzzleNodePopToComboYellow"; break;
                    case PuzzleNodeInstance.NodeValue.Green: name += "PuzzleNodePopToComboGreen"; break;
                    case PuzzleNodeInstance.NodeValue.Purple: name += "PuzzleNodePopToComboPurple"; break;
                    case PuzzleNodeInstance.NodeValue.Orange: name += "PuzzleNodePopToComboOrange"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.PopByNeighbour:
                // Coloured values give balloon prefabs. Any other value, None included, gives the
                // egg prefab, which matches GetTargetType reporting Egg when the value is None.
                switch(prop.Value)
                {
                    case PuzzleNodeInstance.NodeValue.Red: name += "PuzzleNodeBalloonRed"; break;
                    case PuzzleNodeInstance.NodeValue.Blue: name += "PuzzleNodeBalloonBlue"; break;
                    case PuzzleNodeInstance.NodeValue.Yellow: name += "PuzzleNodeBalloonYellow"; break;
                    case PuzzleNodeInstance.NodeValue.Green: name += "PuzzleNodeBalloonGreen"; break;
                    case PuzzleNodeInstance.NodeValue.Purple: name += "PuzzleNodeBalloonPurple"; break;
                    case PuzzleNodeInstance.NodeValue.Orange: name += "PuzzleNodeBalloonOrange"; break;
                    default: name += "PuzzleNodeEgg"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.MagicBall:
                switch(prop.Value)
                {
                    case PuzzleNodeInstance.NodeValue.Red: name += "PuzzleNodeMagicBallRed"; break;
                    case PuzzleNodeInstance.NodeValue.Blue: name += "PuzzleNodeMagicBallBlue"; break;
                    case PuzzleNodeInstance.NodeValue.Yellow: name += "PuzzleNodeMagicBallYellow"; break;
                    case PuzzleNodeInstance.NodeValue.Green: name += "PuzzleNodeMagicBallGreen"; break;
                    case PuzzleNodeInstance.NodeValue.Purple: name += "PuzzleNodeMagicBallPurple"; break;
                    case PuzzleNodeInstance.NodeValue.Orange: name += "PuzzleNodeMagicBallOrange"; break;
                    default: name += "PuzzleNodeMagicBall"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.PropBlocker:
                name += "PuzzleNodePropBlocker"; break;
            case PuzzleNodeInstance.NodeType.Item:
                switch (prop.Item)
                {
                    // H1 and V1 share one prefab. The line direction is carried by prop.Item, not
                    // by a separate prefab.
                    case PuzzleNodeInstance.ItemType.H1:
                    case PuzzleNodeInstance.ItemType.V1: name += "PuzzleNodeItemLine1"; break;
                    case PuzzleNodeInstance.ItemType.Area3: name += "PuzzleNodeItemArea3"; break;
                    case PuzzleNodeInstance.ItemType.Merged_HV1: name += "PuzzleNodeItemHV"; break;
                    case PuzzleNodeInstance.ItemType.Merged_HV3: name += "PuzzleNodeItemAHV"; break;
                    case PuzzleNodeInstance.ItemType.Merged_Area5: name += "PuzzleNodeItemAA"; break;
                    case PuzzleNodeInstance.ItemType.All:
                        switch (prop.Value)
                        {
                            case PuzzleNodeInstance.NodeValue.Blue: name += "PuzzleNodeItemAllBlue"; break;
                            case PuzzleNodeInstance.NodeValue.Red: name += "PuzzleNodeItemAllRed"; break;
                            case PuzzleNodeInstance.NodeValue.Yellow: name += "PuzzleNodeItemAllYellow"; break;
                            case PuzzleNodeInstance.NodeValue.Green: name += "PuzzleNodeItemAllGreen"; break;
                            case PuzzleNodeInstance.NodeValue.Purple: name += "PuzzleNodeItemAllPurple"; break;
                            case PuzzleNodeInstance.NodeValue.Orange: name += "PuzzleNodeItemAllOrange"; break;
                        }
                        break;
                    case PuzzleNodeInstance.ItemType.Merged_All_All: name += "PuzzleNodeItemAllAll"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.LockedNone: name += "PuzzleNodeCake"; break;
            case PuzzleNodeInstance.NodeType.DropCake: name += "PuzzleNodeDropCake"; break;
            case PuzzleNodeInstance.NodeType.Normal:
                {
                    // Normal nodes use '=' with a combo or normal prefix; the prefix picks between
                    // the two prefab families and the colour suffix the prefab.
                    string prefix = prop.Combo ? "PuzzleNodeCombo" : "PuzzleNodeNormal";
                    switch (prop.Value)
                    {
                        case PuzzleNodeInstance.NodeValue.Blue: name = prefix + "Blue"; break;
                        case PuzzleNodeInstance.NodeValue.Red: name = prefix + "Red"; break;
                        case PuzzleNodeInstance.NodeValue.Yellow: name = prefix + "Yellow"; break;
                        case PuzzleNodeInstance.NodeValue.Green: name = prefix + "Green"; break;
                        case PuzzleNodeInstance.NodeValue.Purple: name = prefix + "Purple"; break;
                        case PuzzleNodeInstance.NodeValue.Orange: name = prefix + "Orange"; break;
                    }
                }
                break;
            case PuzzleNodeInstance.NodeType.LockedNormal:
                switch (prop.Value)
                {
                    case PuzzleNodeInstance.NodeValue.Blue: name += "PuzzleNodeIceBlue"; break;
                    case PuzzleNodeInstance.NodeValue.Red: name += "PuzzleNodeIceRed"; break;
                    case PuzzleNodeInstance.NodeValue.Yellow: name += "PuzzleNodeIceYellow"; break;
                    case PuzzleNodeInstance.NodeValue.Green: name += "PuzzleNodeIceGreen"; break;
                    case PuzzleNodeInstance.NodeValue.Purple: name += "PuzzleNodeIcePurple"; break;
                    case PuzzleNodeInstance.NodeValue.Orange: name += "PuzzleNodeIceOrange"; break;
                    // An ice node without a colour uses the plain ice prefab.
                    case PuzzleNodeInstance.NodeValue.None: name += "PuzzleNodeIce"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.LockedColored:
                switch (prop.Value)
                {
                    case PuzzleNodeInstance.NodeValue.Blue: name += "PuzzleNodeCakeBlue"; break;
                    case PuzzleNodeInstance.NodeValue.Red: name += "PuzzleNodeCakeRed"; break;
                    case PuzzleNodeInstance.NodeValue.Yellow: name += "PuzzleNodeCakeYellow"; break;
                    case PuzzleNodeInstance.NodeValue.Green: name += "PuzzleNodeCakeGreen"; break;
                    case PuzzleNodeInstance.NodeValue.Purple: name += "PuzzleNodeCakePurple"; break;
                    case PuzzleNodeInstance.NodeValue.Orange: name += "PuzzleNodeCakeOrange"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.Mole:
                name += "CharacterMole"; break;
            case PuzzleNodeInstance.NodeType.Elephant:
                name += "CharacterElephant";
                break;
            case PuzzleNodeInstance.NodeType.LockedExpanding: name += "PuzzleNodeChocolate"; break;
            case PuzzleNodeInstance.NodeType.PoppenByItem: name += "PuzzleNodePig"; break;
            case PuzzleNodeInstance.NodeType.Calabash: 
                switch (prop.Value)
                {
                    case PuzzleNodeInstance.NodeValue.Blue: name += "PuzzleNodeCalabashBlue"; break;
                    case PuzzleNodeInstance.NodeValue.Red: name += "PuzzleNodeCalabashRed"; break;
                    case PuzzleNodeInstance.NodeValue.Yellow: name += "PuzzleNodeCalabashYellow"; break;
                    case PuzzleNodeInstance.NodeValue.Green: name += "PuzzleNodeCalabashGreen"; break;
                    case PuzzleNodeInstance.NodeValue.Purple: name += "PuzzleNodeCalabashPurple"; break;
                    case PuzzleNodeInstance.NodeValue.Orange: name += "PuzzleNodeCalabashOrange"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.Frozen:
                name += "PuzzleSkillNodeFrozen1";
                break;
            case PuzzleNodeInstance.NodeType.Ash:
                name += "PuzzleSkillNodeAsh1";
                break;
            case PuzzleNodeInstance.NodeType.Fire:
                name += "PuzzleSkillNodeFire1";
                break;
            case PuzzleNodeInstance.NodeType.Blocker:
                name += "PuzzleSkillNodeBlocker1";
                break;
            case PuzzleNodeInstance.NodeType.WaterGun:
                name += "PuzzleSkillNodeWaterGun1";
                break;
            case PuzzleNodeInstance.NodeType.PoppenByItemLocked: name += "PuzzleNodePigLocked"; break;
            case PuzzleNodeInstance.NodeType.Universal: name += "PuzzleNodeUniversal"; break;
            case PuzzleNodeInstance.NodeType.Drag: name += "PuzzleNodeDrag"; break;
            case PuzzleNodeInstance.NodeType.Bucket: name += "PuzzleNodeBucket"; break;
            case PuzzleNodeInstance.NodeType.JamBox: name += "PuzzleNodeJamBox"; break;
            case PuzzleNodeInstance.NodeType.IceHole: name += "PuzzleNodeIceHole"; break;
            case PuzzleNodeInstance.NodeType.Laser: name += "PuzzleNodeLaser"; break;
            case PuzzleNodeInstance.NodeType.Plant: name += "PuzzleNodePlant"; break;
            case PuzzleNodeInstance.NodeType.NodeGenerator: name += "PuzzleNodeGenerator"; break;
            case PuzzleNodeInstance.NodeType.Gift: name += "PuzzleNodeGift"; break;
            case PuzzleNodeInstance.NodeType.SnowMan: name += "PuzzleNodeSnowMan"; break;
            case PuzzleNodeInstance.NodeType.BigRocket: name += "PuzzleNodeBigRocket"; break;
            case PuzzleNodeInstance.NodeType.BubbleGenerator: name += "PuzzleNodeBubbleGenerator"; break;
            case PuzzleNodeInstance.NodeType.Owl: name += "PuzzleNodeOwl"; break;
            case PuzzleNodeInstance.NodeType.Gum: name += "PuzzleNodeGum"; break;
            case PuzzleNodeInstance.NodeType.Balloon: name += "PuzzleNodeBalloon"; break;
            case PuzzleNodeInstance.NodeType.Dummy:
                switch (prop.Value)                
                {
                    case PuzzleNodeInstance.NodeValue.Red: name += "PuzzleNodeEggBrown"; break;
                    case PuzzleNodeInstance.NodeValue.Blue: name += "PuzzleNodeEggBlack"; break;
                    case PuzzleNodeInstance.NodeValue.Green: name += "PuzzleNodeEggWhite"; break;
                }
                break;
            case PuzzleNodeInstance.NodeType.SunFlower: name += "PuzzleNodeSunflower"; break;
            case PuzzleNodeInstance.NodeType.Amber: name += "PuzzleNodeAmber"; break;
        }

        // Fallback for every combination not named above, for example a Dummy node with a colour
        // other than Red, Blue or Green.
        if (name == string.Empty)
        {
            name += "PuzzleNode";
        }

        #endregion
        // Only the play-mode path creates an instance. Outside play mode the caller receives the
        // prefab asset from Resources.
        if (Application.isPlaying)
        {
            // The profiler sample brackets only the pool spawn, so its cost shows separately from
            // the name lookup.
            UnityEngine.Profiling.Profiler.BeginSample("instantiating node");
            Transform t = PoolManager.Spawn(name, Vector3.zero, Quaternion.identity);
            UnityEngine.Profiling.Profiler.EndSample();
            return t.gameObject;
        }
        string path = "Puzzle/" + name;
        return Resources.Load<GameObject>(path);
    }
    /// <summary>
    /// Spawns a pooled object by pool name. It returns null when the gate refuses, logging the
    /// current State, or when the pool yields nothing.
    /// </summary>
    public GameObject LoadObject(string name)
    {
        if (!CanLoadObject())
        {
            GameDebug.LogError("Cannot load from pool in state " + State.ToString());
            return null;
        }
        Transform t = PoolManager.Spawn(name, Vector3.zero, Quaternion.identity);
        if (t != null)
        {
            return t.gameObject;
        }
        return null;
    }
    /// <summary>
    /// Returns a spawned object to its pool. It is the counterpart of LoadObject and of LoadNode in
    /// play mode.
    /// </summary>
    public static void UnloadObject(GameObject node)
    {
        PoolManager.Despawn(node.transform);
    }
    /// <summary>
    /// Pooled-popup pattern shared by several properties below. The view is spawned again when the
    /// cache is null or the pool no longer reports it active, for instance after
    /// PoolManager.DespawnAll in Reset. The new object is parented under the highlight layer
    /// without keeping world position, so it uses the prefab's local layout.
    /// </summary>
    GameObject LeaveConfirmationView
    {
        get
        {
            if (_leaveConfirmationView == null || !PoolBoss.IsActive(_leaveConfirmationView))
            {
                GameObject go = PoolManager.Spawn("LeaveConfirmation", Vector3.zero, Quaternion.identity).gameObject;
                _leaveConfirmationView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _leaveConfirmationView;
        }
    }

    /// <summary>
    /// Loaded-once pattern shared by several properties below. GameAssetManager creates the view on
    /// first access, and later accesses return the same object while it exists. This one is also
    /// scaled to 0.6 of its prefab size.
    /// </summary>
    GameObject ChestView
    {
        get
        {
            if (_chestView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/Chest_Getpet", false);
                _chestView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
                _chestView.transform.localScale = Vector3.one * 0.6f;
            }
            return _chestView;
        }
    }
    GameObject ConfirmationView
    {
        get
        {
            if (_confirmationView == null || !PoolBoss.IsActive(_confirmationView))
            {
                GameObject go = PoolManager.Spawn("ConfirmationView", Vector3.zero, Quaternion.identity).gameObject;
                _confirmationView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _confirmationView;
        }
    }
    GameObject FinishAllLevelView
    {
        get
        {
            if (_finishAllLevelView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/FinishAllLevelView", false);
                _finishAllLevelView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _finishAllLevelView;
        }
    }
    GameObject FBLikeView
    {
        get
        {
            if (_fbLikeView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/FBLikeView", false);
                _fbLikeView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _fbLikeView;
        }
    }
    GameObject DiamondView
    {
        get
        {
            if (_diamondView == null || !PoolBoss.IsActive(_diamondView))
            {
                GameObject go = PoolManager.Spawn("DiamondView", Vector3.zero, Quaternion.identity).gameObject;
                _diamondView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _diamondView;
        }
    }
    GameObject FeedbackView
    {
        get
        {
            if (_feedbackView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/FeedbackView", false);
                _feedbackView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _feedbackView;
        }
    }
    GameObject GoldView
    {
        get
        {
            if (_goldView == null || !PoolBoss.IsActive(_goldView))
            {
                GameObject go = PoolManager.Spawn("GoldView", Vector3.zero, Quaternion.identity).gameObject;
                _goldView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _goldView;
        }
    }
    GameObject FreeSkinView
    {
        get
        {
            if (_freeSkinView == null || !PoolBoss.IsActive(_freeSkinView))
            {
                GameObject go = PoolManager.Spawn("FreeSkinView", Vector3.zero, Quaternion.identity).gameObject;
                _freeSkinView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _freeSkinView;
        }
    }
    GameObject FriendHelpView
    {
        get
        {
            if (_friendHelpView == null || !PoolBoss.IsActive(_friendHelpView))
            {
                GameObject go = PoolManager.Spawn("FriendHelpView", Vector3.zero, Quaternion.identity).gameObject;
                _friendHelpView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _friendHelpView;
        }
    }
	GameObject RestoreLifeView
    {
        get
        {
            if (_restoreLifeView == null || !PoolBoss.IsActive(_restoreLifeView))
            {
                GameObject go = PoolManager.Spawn("RestoreLifeView", Vector3.zero, Quaternion.identity).gameObject;
                _restoreLifeView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _restoreLifeView;
		}
	}

    GameObject CommonPopupView
	{
		get
		{
			if (_commonPopupView == null || !PoolBoss.IsActive(_commonPopupView))
			{
                GameObject go = PoolManager.Spawn("CommonPopUpView", Vector3.zero, Quaternion.identity).gameObject;
				_commonPopupView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
			}
			return _commonPopupView;
		}
	}
    GameObject BlockInputView
    {
        get
        {
            if (_blockInputView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/BlockInputShield", false);
                _blockInputView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _blockInputView;
        }
    }
    GameObject AchievementView
    {
        get
        {
            if (_achievementView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/AchievementView", false);
                _achievementView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _achievementView;
        }
    }
    GameObject SettingView
    {
        get
        {
            if (_settingView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/SettingView1", false);
                _settingView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _settingView;
        }
    }
    GameObject LottoryPreviewView
    {
        get
        {
            if (_lottoryPreviewView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/LottoryPreviewView", false);
                _lottoryPreviewView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _lottoryPreviewView;
        }
    }
    GameObject ElementDetailView
    {
        get
        {
            if (_elementDetailView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/ElementDetailView", false);
                _elementDetailView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _elementDetailView;
        }
    }
    GameObject SkinCollectionView
    {
        get
        {
            if (_skinCollectionView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/SkinCollectionView", false);
                _skinCollectionView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _skinCollectionView;
        }
    }

    GameObject RatingView
    {
        get
        {
            if (_ratingView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/RatingView", false);
                _ratingView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _ratingView;
        }
    }

    GameObject SunflowerWinView
    {
        get
        {
            if (_sunflowerWinView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/SunflowerWinView", false);
                _sunflowerWinView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _sunflowerWinView;
        }
    }
    GameObject SunflowerFailView
    {
        get
        {
            if (_sunflowerFailView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/SunflowerFailView", false);
                _sunflowerFailView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _sunflowerFailView;
        }
    }

    GameObject RestoreTicketView
    {
        get
        {
            if (_restoreTicketView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/RestoreTicketView", false);
                _restoreTicketView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _restoreTicketView;
        }
    }

    GameObject WeeklyCardSaleView
    {
        get
        {
            if (_weeklyCardSaleView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/WeeklyCardSaleView", false);
                _weeklyCardSaleView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _weeklyCardSaleView;
        }
    }

    GameObject FBConnectView
    {
        get
        {
            if (_fbConnectView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/FBConnectView", false);
                _fbConnectView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _fbConnectView;
        }
    }
    GameObject CardRewardView
    {
        get
        {
            if (_cardRewardView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/CardRewardView", false);
                _cardRewardView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _cardRewardView;
        }
    }

    GameObject NoAdsView
    {
        get
        {
            if (_noAdsView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/NoAdsView", false);
                _noAdsView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _noAdsView;
        }
    }

    GameObject ThemeGainView
    {
        get
        {
            if (_themeGainView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/ThemeGainView", false);
                _themeGainView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _themeGainView;
        }
    }
    GameObject RewardView
    {
        get
        {
            if (_rewardView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/RewardView", false);
                _rewardView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
            }
            return _rewardView;
        }
    }
    GameObject UnlimitedView
    {
        get
        {
            if (_unlimitedView == null)
            {
                GameObject go = GameAssetManager.LoadGameObject("UI/Menu/UnlimitedView", false);
                _unlimitedView = go;
                TransformUtility.SetParent(go.transform, GetHighlightLayer(), false);
                // This view is deactivated right after creation, so it stays hidden until
                // OnShowUnlimitedViewEvent calls Show.
                go.SetActive(false);
            }
            return _unlimitedView;
        }
    }
    /// <summary>
    /// Both lines go through the property. The first access may spawn the view, and the second
    /// returns the same object because it is now active in its pool.
    /// </summary>
    public void ShowConfirmationView(string info, CitrusFramework.Callback yesCallback, UIConfirmation.Type type)
    {
        ConfirmationView.GetComponent<UIConfirmation>().SetupInformation(info, yesCallback, type);
        ConfirmationView.GetComponent<UIConfirmation>().CommonPopupShow(false, null);
    }
    public void ShowLeaveConfirmationView()
    {
        // The yes button is wired to EarlyQuit, so confirming ends the level as a loss through
        // crEarlyQuit.
        LeaveConfirmationView.GetComponent<UIConfirmation>().SetupInformation(string.Empty, EarlyQuit, UIConfirmation.Type.Default);
        LeaveConfirmationView.GetComponent<UIConfirmation>().CommonPopupShow(false, null);
    }
    public void ShowDiamondView()
    {
        UIDiamondView diamondView = DiamondView.GetComponent<UIDiamondView>();
        diamondView.CommonPopupShow(false, null);
    }
    public void ShowGoldView()
    {
        // The gold popup prefab is driven by the same UIDiamondView component type as the diamond
        // popup.
        UIDiamondView diamondView = GoldView.GetComponent<UIDiamondView>();
        diamondView.CommonPopupShow(false, null);
    }
    public void ShowFreeSkinView()
    {
        UIFreeSkinView freeSkinView = FreeSkinView.GetComponent<UIFreeSkinView>();
        freeSkinView.CommonPopupShow(false, null);
    }

    public void ShowSkinChooseView(int psudoSelection)
    {
        SkinChooseView.ShowWithSelection(psudoSelection, false);
    }

    public void ShowFriendHelpView(UIFriendHelpView.FriendHelpMode mode, int worldIndex = 0)
    {
        UIFriendHelpView friendHelpView = FriendHelpView.GetComponent<UIFriendHelpView>();
        friendHelpView.UpdateWithMode(mode, worldIndex);
        friendHelpView.CommonPopupShow(false, null);
    }
    public void ShowRestoreLifeView(Callback onPopUpClosed = null)
    {
        UIRestoreLifeView restoreLifeView = RestoreLifeView.GetComponent<UIRestoreLifeView>();
		// The popup is shown before Setup and SetLocation run, so its ad option and location are
		// applied to an already open view.
		restoreLifeView.CommonPopupShow(false, onPopUpClosed);
        restoreLifeView.Setup(!bRefuseRestoreByAd);
        restoreLifeView.SetLocation("fail_page");
	}
    public void ShowRestoreTicketView()
    {
        UIRestoreTicketView view = RestoreTicketView.GetComponent<UIRestoreTicketView>();
        view.Setup();
        view.Show();
    }
    public void ShowMessage(string message, string extra = null)
    {
		CommonPopupView.GetComponent<UICommonPopup> ().ShowText (message, extra);
    }
    public override void ShowLottoryView(bool bShow)
    {

    }
    public override void ShowLottoryPreviewView()
    {
        LottoryPreviewView.GetComponent<UILottoryPreview>().Show();
    }
    public override void ShowRewards(List<int> Items, List<int> Count, int tipIndex = 0)
    {
		CommonPopupView.GetComponent<UICommonPopup> ().ShowReward(Items, Count, tipIndex);
    }
    public override void ShowLottoryReward(GameDataLottory reward)
    {
		CommonPopupView.GetComponent<UICommonPopup> ().ShowLottoryReward(reward);
    }
    public override void ShowSkinCollection(int petId)
    {
        SkinCollectionView.GetComponent<UISkinCollectionView>().UpdateInformation(petId);
    }
    public override bool HaveSkinCollection()
    {
        return SkinCollectionView.activeInHierarchy;
    }
    public string TexturePath { get { return "Garfield/"; } }

    /// <summary>
    /// Order matters here: base setup, a layout tweak, pool registration, extra pools for the last
    /// visited level, then the edge-sprite table. Everything is in place before Start calls Reset.
    /// The tweak applies when height divided by width is above 2.1. For example, 2340×1080 (about
    /// 2.17) moves the last-bonus effect start point down by 100 units, while 1920×1080 (about
    /// 1.78) leaves it alone.
    /// </summary>
    protected override void Awake()
	{
        base.Awake();

        if (((float)Screen.height / (float)Screen.width) > 2.1f)
        {
            RectTransform rectTransform = LastBounsEffStartPoint.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y - 100);
        }

        // Each pool prefab in Pools is registered before anything spawns. LoadNode, LoadObject and
        // the pooled popup properties all depend on these pools.
        foreach (GameObject prefab in Pools)
        {
            PoolManager.Init(prefab);
        }
        
        // Extra pools are added for the last visited level. Both helpers return true for any id of
        // 1 or more.
        int levelId = UserStatusManager.Instance.GetLastVisitedLevel();
        if (LevelContainMonkey(levelId))
        {
            PoolManager.Init(Resources.Load("Pool/PoolBossMonkey") as GameObject);
        }
        if (LevelContainElephant(levelId))
        {
			PoolManager.Init(Resources.Load("Pool/PoolBossElephant") as GameObject);
		}

        // Keys combine the letters L, R, D and U, always in that order, so the 15 keys cover every
        // non-empty combination of the four letters. Dictionary.Add throws on a repeated key, so
        // this table can be filled only once per instance.
        BlockEdgeDic.Add("D", BlockEdgeArray[0]);
        BlockEdgeDic.Add("DU", BlockEdgeArray[1]);
        BlockEdgeDic.Add("L", BlockEdgeArray[2]);
        BlockEdgeDic.Add("LD", BlockEdgeArray[3]);
        BlockEdgeDic.Add("LDU", BlockEdgeArray[4]);
        BlockEdgeDic.Add("LR", BlockEdgeArray[5]);
        BlockEdgeDic.Add("LRD", BlockEdgeArray[6]);
        BlockEdgeDic.Add("LRDU", BlockEdgeArray[7]);
        BlockEdgeDic.Add("LRU", BlockEdgeArray[8]);
        BlockEdgeDic.Add("LU", BlockEdgeArray[9]);
        BlockEdgeDic.Add("R", BlockEdgeArray[10]);
        BlockEdgeDic.Add("RD", BlockEdgeArray[11]);
        BlockEdgeDic.Add("RDU", BlockEdgeArray[12]);
        BlockEdgeDic.Add("RU", BlockEdgeArray[13]);
        BlockEdgeDic.Add("U", BlockEdgeArray[14]);
    }
    #region game Init
    /// <summary>
    /// Tears the current board down and builds the next one. It clears tweens, stops coroutines,
    /// despawns pooled objects, destroys the children of four layers, zeroes the per-game counters
    /// and raises GameResetEvent. It then calls StartGame and raises GameStartEvent. When
    /// bChangeBoard is true, the music keeps playing and StartGame skips the state change,
    /// statistics, play counts and entry cost.
    /// </summary>
    void Reset(bool bChangeBoard = false)
    {
        //remember to kill all DOTweens on exit
        DOTween.Clear();

        // Stops only the coroutines running on this component, such as crEarlyQuit or crMaxMP.
        // Coroutines started on the sound manager or rank utility keep running.
        StopAllCoroutines();
        // This also returns pooled popups to their pools. Their properties notice through
        // PoolBoss.IsActive and spawn fresh copies on the next access.
        PoolManager.DespawnAll();

        TransformUtility.KillChildren(PanUpperLayer);
        TransformUtility.KillChildren(NodeUpperLayer);
        TransformUtility.KillChildren(PuzzleSceneRoot);
        TransformUtility.KillChildren(PanLayer);

        mFlyingTargetingNode = 0;
        mLastBonusScoreCounter = 0;
        mLastBonusSpeed = LastBonusStartSpeed;
        // Cleared so that CheckCost can charge again. StartGame calls CheckCost only on a fresh
        // start, so a board change still costs nothing.
        haveCostLife = false;

        GameLevelManager.Instance.HaveUseSkin = false;

        mLevelRewardItems = null;
        BGDarker.gameObject.SetActive(false);
        BGDarkerPan.gameObject.SetActive(false);

        CitrusFramework.CitrusEventManager.instance.Raise(new GameResetEvent());

        if (!bChangeBoard)
        {
            StopBGM();
        }
        StartGame(bChangeBoard);
        CitrusFramework.CitrusEventManager.instance.Raise(new GameStartEvent());
    }
    /// <summary>
    /// State becomes None right away so Update stops acting. Both timers count from this call:
    /// after 1 second the board is rebuilt with Reset(true), and after 2 seconds State becomes
    /// Starting, so the next Update runs the start logic on the new board.
    /// </summary>
    public void ResetToNextBoard()
    {
        State = GameState.None;
        NodeMoveRoot.GetComponent<Animator>().SetTrigger("Update");
        Singleton<UnityTimer>.Instance.StartTimer(1.0f, delegate ()
        {
            Reset(true);
        });
        Singleton<UnityTimer>.Instance.StartTimer(2.0f, delegate ()
        {
            State = GameState.Starting;
        });
    }
	#endregion
    #region Event management
    /// <summary>
    /// Every AddListener here is paired with a RemoveListener in OnDisable, so handlers do not
    /// outlive the component. An event added to one list needs the matching line in the other.
    /// </summary>
    void OnEnable()
    {
        CitrusFramework.CitrusEventManager.instance.AddListener<PuzzleOverlayShowEvent>(OnPuzzleEndEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<UnloadCharacterEvent>(OnUnloadCharacterEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowMessageEvent>(OnShowMessageEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowRewardEvent>(OnShowRewardEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowAskForStaminaEvent>(OnShowAskForStaminaEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowNoStaminaEvent>(OnShowNoStaminaEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowSendStaminaEvent>(OnShowSendStaminaEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowDiamondEvent>(OnShowDiamondEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowGoldEvent>(OnShowGoldEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowFreeSkinEvent>(OnShowFreeSkinEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<BlockUserInput>(OnBlockUserInput);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowAchievementEvent>(OnShowAchievementEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowElementDetailEvent>(OnShowElementDetailEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShareFinishedEvent>(OnShareFinishedEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowConfirmationEvent>(OnShowConfirmationEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowFeedbackEvent>(OnShowFeedbackEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowWeeklyCardSaleEvent>(OnShowWeeklyCardSaleEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowCardRewardEvent>(OnShowCardRewardEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowThemeGainEvent>(OnShowThemeGainEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowRewardViewEvent>(OnShowRewardViewEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<ShowUnlimitedViewEvent>(OnShowUnlimitedViewEvent);
    }
    void OnDisable()
    {
        CitrusFramework.CitrusEventManager.instance.RemoveListener<PuzzleOverlayShowEvent>(OnPuzzleEndEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<UnloadCharacterEvent>(OnUnloadCharacterEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowMessageEvent>(OnShowMessageEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowRewardEvent>(OnShowRewardEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowAskForStaminaEvent>(OnShowAskForStaminaEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowNoStaminaEvent>(OnShowNoStaminaEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowSendStaminaEvent>(OnShowSendStaminaEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowGoldEvent>(OnShowGoldEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowDiamondEvent>(OnShowDiamondEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowFreeSkinEvent>(OnShowFreeSkinEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<BlockUserInput>(OnBlockUserInput);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowAchievementEvent>(OnShowAchievementEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowElementDetailEvent>(OnShowElementDetailEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShareFinishedEvent>(OnShareFinishedEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowConfirmationEvent>(OnShowConfirmationEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowFeedbackEvent>(OnShowFeedbackEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowWeeklyCardSaleEvent>(OnShowWeeklyCardSaleEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowCardRewardEvent>(OnShowCardRewardEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowThemeGainEvent>(OnShowThemeGainEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowRewardViewEvent>(OnShowRewardViewEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<ShowUnlimitedViewEvent>(OnShowUnlimitedViewEvent);
    }
    void OnShowRewardViewEvent(ShowRewardViewEvent e)
    {
        UIRewardView view = RewardView.GetComponent<UIRewardView>();
        view.Setup(e.rewardList);
        view.Show();
    }
    void OnShowUnlimitedViewEvent(ShowUnlimitedViewEvent e)
    {
        UIUnlimitedView view = UnlimitedView.GetComponent<UIUnlimitedView>();
        view.Setup(e.hours);
        view.Show();
    }
    public override bool HaveRewardView()
    {
        return RewardView.activeSelf;
    }
    /// <summary>
    /// bBlockInput toggles the shield object itself, while bImage toggles each of its children.
    /// Input can therefore be blocked with or without a visible shield.
    /// </summary>
    void OnBlockUserInput(BlockUserInput e)
    {
        BlockInputView.SetActive(e.bBlockInput);
        for (int i = 0; i < BlockInputView.transform.childCount; i++)
        {
            BlockInputView.transform.GetChild(i).gameObject.SetActive(e.bImage);
        }
    }
    #region GameView
    public override GameObject ShowChestView()
    {
        ChestView.SetActive(true);
        return ChestView;
    }
    public override bool HaveChestView()
    {
        return ChestView.activeSelf;
    }
    public void ShowAchievementView()
    {
        AchievementView.GetComponent<UIAchievement>().Show();
    }
    #endregion
    void OnShowMessageEvent(ShowMessageEvent e)
    {
        ShowMessage(e.message, e.extra);
    }
    void OnShowFeedbackEvent(ShowFeedbackEvent e)
    {
        FeedbackView.GetComponent<UIFeedback>().Show();
    }
    void OnShowConfirmationEvent(ShowConfirmationEvent e)
    {
        ShowConfirmationView(e.info, e.yesCallback, e.type);
    }
    void OnShowAchievementEvent(ShowAchievementEvent e)
    {
        ShowAchievementView();
    }
    void OnShowElementDetailEvent(ShowElementDetailEvent e)
    {
        ElementDetailView.GetComponent<UIElementDetailView>().Show();
    }
    void OnShowRewardEvent(ShowRewardEvent e)
    {
        ShowRewards(e.ItemIds, e.ItemCounts, 0);
    }
    void OnShowAskForStaminaEvent(ShowAskForStaminaEvent e)
    {
        ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.AskForStamina, 0);
    }
    void OnShowSendStaminaEvent(ShowSendStaminaEvent e)
    {
        ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.SendStamina, 0);
    }
    void OnShowNoStaminaEvent(ShowNoStaminaEvent e)
    {
        ShowRestoreLifeView();
    }
    void OnShowDiamondEvent(ShowDiamondEvent e)
    {
        ShowDiamondView();
        Singleton<BIUtility>.Instance.LinkIAP();    //portal
    }
    void OnShowGoldEvent(ShowGoldEvent e)
    {
        ShowGoldView();
    }
    void OnShowFreeSkinEvent(ShowFreeSkinEvent e)
    {
        ShowFreeSkinView();
    }
    void OnShowWeeklyCardSaleEvent(ShowWeeklyCardSaleEvent e)
    {
        UIWeeklyCardSaleView view = WeeklyCardSaleView.GetComponent<UIWeeklyCardSaleView>();
        view.SetupView(e.currentMode);
        view.Show();
    }
    void OnShowCardRewardEvent(ShowCardRewardEvent e)
    {
        UICardRewardView view = CardRewardView.GetComponent<UICardRewardView>();
        view.Setup(e.Days);
        view.Show();
    }
    /// <summary>
    /// Only a hide event with HideGrid set has any effect here: it sets the grid animator's bHide
    /// flag. Show events are ignored.
    /// </summary>
    void OnPuzzleEndEvent(PuzzleOverlayShowEvent e)
    {
        if (!e.Show)
        {
            if (e.HideGrid)
            {
                NodeMoveRoot.GetComponent<Animator>().SetBool("bHide", true);
            }
        }
    }
    void OnShowThemeGainEvent(ShowThemeGainEvent e)
    {
        UIThemeGainView themeGainView = ThemeGainView.GetComponent<UIThemeGainView>();
        themeGainView.SetUpWithThemeName(e.themeName);
        themeGainView.Show();
    }
    void OnUnloadCharacterEvent(UnloadCharacterEvent e)
    {
    }
    /// <summary>
    /// Every share mode except GetCharacter leaves the level. Quit(false) keeps the manager's
    /// GoToNextLevel and ShowPopup flags as they are.
    /// </summary>
    void OnShareFinishedEvent(ShareFinishedEvent e)
    {
        if (e.mode != FacebookShareMode.GetCharacter)
        {
            Quit(false);
        }
    }
	#endregion

    #region //////////////////////Control/////////////////////
    public void DitherPan()
    {
        NodeMoveRoot.GetComponent<Animator>().SetTrigger("Dither");
    }
    /// <summary>
    /// For special levels the number is SunflowerLevelOffset + 1 + progress; for other levels it is
    /// the last visited level. A ForceLevel of 1 or more replaces either result. A final value
    /// below 1 becomes 1, so with ForceLevel 0 and last visited 0, level 1 is used.
    /// </summary>
    public int GetCurrentLevel()
    {
        int value = 0;
        if(GameLevelManager.Instance.IsSpecialLevel)
        {
            value = GameUtility.SunflowerLevelOffset + 1 + UserStatusManager.Instance.GetSunflowerProgress();
        }
        else
        {
            value = UserStatusManager.Instance.GetLastVisitedLevel();

        }
        if(ForceLevel>=1)
        {
            return ForceLevel;
        }
        if(value>=1)
        {
            return value;
        }
        else
        {
            return 1;
        }
    }
    /// <summary>
    /// Reads from Level, so it must not be called before StartGame has created Level.
    /// </summary>
    public LevelData GetCurrentLevelData()
    {
        return Level.LData;
    }
    /// <summary>
    /// Fetches GamePuzzleScene from PuzzleSceneRoot with GetComponent on every call. Update,
    /// CanPlayerClick and the board callbacks call it often.
    /// </summary>
    public PuzzleSceneInstance GetScene(int id=0)
    {
        
        return PuzzleSceneRoot.GetComponent<GamePuzzleScene>().SceneInstance;
    }
    /// <summary>
    /// Builds the board from GetCurrentLevelData, that is from Level.LData. Level must be created
    /// or updated before this call.
    /// </summary>
    void InitBlocks(PuzzleGameLevel level)
    {
        PuzzleSceneRoot.GetComponent<GamePuzzleScene>().InitLevel(GetCurrentLevelData());
    }
    #region Statistic
    void ResetStatistic()
    {
        nPlusFiveCount      = 0;
        nHammerUseCount     = 0;
        fTotalIAP           = 0.0f;
        fTotalCoinCost      = 0.0f;
    }
    public void AddPlusFiveCount()
    {
        nPlusFiveCount++;
    }
    public void AddHammerUseCount()
    {
        nHammerUseCount++;
    }
    public void AddTotalIAP( float value )
    {
        fTotalIAP += value;
    }
    public void AddCoinCount(float value)
    {
        fTotalCoinCost += value;
    }
    #endregion

    #region Start Game

    void StartGame(bool bChangeBoard = false)
    {
        ///////////////INIT/////////////////////
        if (!bChangeBoard)
        {
            // Only a fresh start passes through Starting and clears the statistics. A board change
            // leaves State to the timer in ResetToNextBoard.
            State = GameState.Starting;
            ResetStatistic();
        }
        
        if(!GameLevelManager.Instance.IsSpecialLevel && !bChangeBoard)
        {
            // Play counts and timing ticks are updated for ordinary levels on a fresh start only.
            UserStatusManager.Instance.SetPlayCount(UserStatusManager.Instance.GetPlayCount() + 1);
            UserStatusManager.Instance.SetTotalPlayCount(UserStatusManager.Instance.GetTotalPlayCount() + 1);
            long tick = UnbiasedTime.Instance.Now().Ticks;
            // The start tick is written only when none is stored (0 or less), so it marks the
            // first attempt of this level across retries. The win path in Update writes 0 back to
            // it. The trial tick changes on every attempt.
            if (UserStatusManager.Instance.GetLevelStartTick() <= 0)
            {
                UserStatusManager.Instance.SetLevelStartTick(tick);
            }
            UserStatusManager.Instance.SetLevelTrialTick(tick);
        }
        
        //////////////////////////////////////
        
        //Init Level
        if (Level == null)
        {
            // The first start creates Level from GetCurrentLevel. Later resets and board changes
            // reuse the object and refresh it with UpdateData.
            Level = new PuzzleGameLevel(GetCurrentLevel());
        }
        else
        {
            Level.UpdateData();
        }
        mSpawner = new PuzzleGameSpawner();
        if(Level != null)
        {
            if(GameLevelManager.Instance.IsSpecialLevel)
            {
                // For special levels the label drops the offset. With progress p, GetCurrentLevel
                // gives offset + 1 + p, so the label shows "Lv." followed by p + 1, unless
                // ForceLevel overrides the number.
                puzzleHub.LevelNumber.text = "Lv." + (GetCurrentLevel()-GameUtility.SunflowerLevelOffset).ToString();
            }
            else
            {
                puzzleHub.LevelNumber.text = "Lv." + GetCurrentLevel().ToString();
            }
            
            InitBlocks(Level);
            
            // Each item id in GoLevelItems becomes a forced item node added as a start boost. Id
            // 401 gives H1 or V1 with equal chance, and 402 gives Area3. Id 403 keeps the key's
            // default item kind. Any other id logs an error, and its key is still added.
            foreach (int itemId in GameLevelManager.Instance.GoLevelItems)
            {
                PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
                key.Prop.Type = PuzzleNodeInstance.NodeType.Item;
                key.Force = true;
                key.AutoPopDelay = 0.0f;
                switch (itemId)
                {
                    case 401: key.Prop.Item = UnityEngine.Random.Range(0, 2) == 0 ? PuzzleNodeInstance.ItemType.H1 : PuzzleNodeInstance.ItemType.V1; break;
                    case 402: key.Prop.Item = PuzzleNodeInstance.ItemType.Area3; break;
                    case 403: break;
                    default: GameDebug.LogError("Item id is changed. Check GameData!!!"); break;
                }
                GetScene().AddStartBoost(key);
            }

            //Bind counters to level configuration
            for (int i = 0; i < Level.Targets.Count; i++)
            {
                // Targets are bound to PuzzleCounterRoot's children by index, and the next loop
                // hides the unused children up to index 3. Levels therefore have at most four
                // targets, and the root needs four children. A second counter of the same type and
                // index is instantiated under GameTargeting.Grid for the intro display.
                PuzzleGameLevel.Target target = Level.Targets[i];
                PuzzleCounter counter = PuzzleCounterRoot.GetChild(i).GetComponent<PuzzleCounter>();
                counter.gameObject.SetActive(true);
                counter.Type = target.Type;
                counter.TargetId = i;
                counter.SetUp();
                //Top icon
                counter = UnityEngine.Object.Instantiate(PuzzleCounterPrefeb).GetComponent<PuzzleCounter>();
                counter.Type = target.Type;
                counter.TargetId = i;
                counter.transform.SetParent(GameTargeting.Grid.transform, false);
                counter.SetUp();
            }
            for (int i = Level.Targets.Count; i < 4; i++)
            {
                PuzzleCounterRoot.GetChild(i).gameObject.SetActive(false);
            }
        }
        // Counters are bound before the scene starts. The forced canvas update then refreshes
        // layout this frame, so counter positions read by GetTargetPosition are current.
        GetScene().OnStartGame();

        UnityEngine.Canvas.ForceUpdateCanvases();

        PostCloseFriendView();
        UnityEngine.Profiling.Profiler.BeginSample("Playing BattleStart");
        if (!bChangeBoard)
        {
            StartBGM();
            CitrusFramework.Singleton<AdsUtility>.Instance.TryToShowLevelStart();
            // The free-use flag is consumed here, so it applies to one game start only.
            if (GameLevelManager.Instance.FreeHammer)
            {
                bFreeHammer = true;
                GameLevelManager.Instance.FreeHammer = false;
                CitrusEventManager.instance.Raise(new UpdateBattleItemEvent(401));
            }
            else
            {
                bFreeHammer = false;
            }

            UserStatusManager.Instance.SetHaveNewSkin(0);

            // The entry cost is taken, and the help flags that steer the fail tips are cleared.
            CheckCost();
            ResetTipBools();

            // The round and node-generation counters are zeroed only on a fresh start, so a board
            // change keeps counting into the same totals.
            Level.PlayerRoundCounter = 0;
            Level.NormalNodeGenerateCounter = 0;
        }
        UnityEngine.Profiling.Profiler.EndSample();
    }
    public void StartBGM()
    {
        Singleton<GameSoundManager>.Instance.StartCoroutine(Singleton<GameSoundManager>.Instance.crPlayBGM(BGMClip));
    }
    public void StopBGM()
    {
        Singleton<GameSoundManager>.Instance.StopBGM();
    }
    #endregion

    #region Running
    /// <summary>
    /// The scene fade starts, then the first board is built. Awake has already registered the pools
    /// that Reset relies on.
    /// </summary>
    void Start()
    {
        CitrusFramework.CitrusEventManager.instance.Raise(new SceneFader.SceneFaderEvent(SceneFader.SceneFaderEvent.Mode.FadeOut, 0.0f));
        Reset();
    }
    void UpdateScene()
    {
    }
    /// <summary>
    /// Update calls LeaveScene on the next frame. LeaveScene ends by setting State to None, so it
    /// runs only once.
    /// </summary>
    public void ResetLevel()
    {
        State = GameState.Reseting;
    }
    /// <summary>
    /// Update handles Leave on the next frame through LeaveScene. With resetFlag true, the
    /// manager's next-level and popup flags are cleared first.
    /// </summary>
    public void Quit(bool resetFlag = true)
    {
        State = GameState.Leave;
        if(resetFlag)
        {
            GameLevelManager.Instance.GoToNextLevel = false;
            GameLevelManager.Instance.ShowPopup = false;
        }
        
    }
    #endregion
    public void EarlyQuit()
    {
        StartCoroutine(crEarlyQuit());
    }
    /// <summary>
    /// Closes any confirmation popup, then waits until the leave-confirmation view has left its
    /// pool before marking the level lost. Only then does State become GameOver, so the loss
    /// handling does not run while the popup is still on screen.
    /// </summary>
    IEnumerator crEarlyQuit()
    {
        CitrusFramework.CitrusEventManager.instance.Raise(new ConfirmationCloseEvent());
        while(_leaveConfirmationView != null && PoolBoss.IsActive(_leaveConfirmationView))
        {
            yield return null;
        }
        Level.SetWinStatus(false);
        State = GameState.GameOver;
    }
    #region Leave Scene
    /// <summary>
    /// Clears timers, tweens and coroutines, then chooses the next scene. A Reseting state with
    /// enough entry currency reloads the level; without it, a no-stamina event is raised and no
    /// scene is loaded. Other states advance: for ordinary levels, once the cleared level reaches
    /// the level count, the finish view is shown and the loading scene follows; otherwise the next
    /// level loads. With cleared level 41 of 200, the last visited level becomes 42.
    /// </summary>
    void LeaveScene()
    {
        GameDebug.Log("Leaving Scene...");
        Singleton<UnityTimer>.Instance.ClearALL();
        DOTween.KillAll();
        StopAllCoroutines(); //important, if not, some coroutine will not stop

        int StaminaTrialCost = GameValueManager.Instance.GetValue(34).Value;
        bool bSkipToLevel;
        // Special levels need at least one ticket. Ordinary levels need unlimited stamina or an
        // energy count at least equal to value entry 34.
        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            bSkipToLevel = UserStatusManager.Instance.GetSunflowerTicket() > 0;
        }
        else
        {
            bSkipToLevel = UserStatusManager.Instance.HaveUnlimitedStamina() || UserItemManager.Instance.GetCount(ItemType.Energy) >= StaminaTrialCost;
        }
        if (State == GameState.Reseting && bSkipToLevel)
        {
            UILoadLevelManager.LoadLevle(GetFaderLayer(), true);
        }
        else if(State == GameState.Reseting && !bSkipToLevel)
        {
            CitrusFramework.CitrusEventManager.instance.Raise(new ShowNoStaminaEvent());
        }
        else
        {
            
            if(!GameLevelManager.Instance.IsSpecialLevel)
            {
                int levelId = UserStatusManager.Instance.GetClearedLevel();
                if (levelId >= GameLevelManager.Instance.GetLevelCount())
                {
                    FinishAllLevelView.GetComponent<UIFinishAllLevelView>().ShowWithCallback(delegate
                    {
                        UserStatusManager.Instance.SetLastVisitedLevel(levelId);
                        UILoadLevelManager.LoadLoading(true, GetFaderLayer());
                    });
                }
                else
                {
					UserStatusManager.Instance.SetLastVisitedLevel(levelId+1);
                    UILoadLevelManager.LoadLevle(GetFaderLayer(), true);
                }
            }
            else
            {
                int specialLevelId = UserStatusManager.Instance.GetSunflowerProgress();
                // A special-level progress of 10 or more leads to the finish view; anything less
                // reloads the special level.
                if(specialLevelId >= 10)
                {
                    FinishAllLevelView.GetComponent<UIFinishAllLevelView>().ShowWithCallback(delegate
                    {
                        UILoadLevelManager.LoadLoading(true, GetFaderLayer());
                    });
                }
                else
                {
                    UILoadLevelManager.LoadLevle(GetFaderLayer(), true);
                }
            }
            
        }
        // Returning to None keeps Update from calling LeaveScene again while the next scene loads.
        State = GameState.None;
	}
	#endregion

	#region Update
	/// <summary>
	/// Gate consulted by LoadNode and LoadObject before spawning. It returns true in every state.
	/// </summary>
	public bool CanLoadObject ()
	{
		return true;
	}
	/// <summary>
	/// True while the board is live or in the end phases. Picking, Locking and None are not
	/// included.
	/// </summary>
	public bool CanUpdateScene ()
	{
        return State == GameState.Running || State == GameState.Ending || State == GameState.LastBonusStart || State == GameState.InLastBouns;
	}

	/// <summary>
	/// Per-frame state machine. Most branches act once and then set State to None or hand off to a
	/// timer, so each transition is driven by a timer or callback rather than by repeated frames.
	/// None, Enter, Picking and Locking do nothing here.
	/// </summary>
	void Update()
	{
        mLandingSFXCD += Time.deltaTime;

        if (State == GameState.Starting)
        {
			// Setting None first makes this block run for a single frame. Running is set only
			// after the intro animation finishes, or at once when the targeting view is inactive.
			State = GameState.None;
            // Full MP is granted when the level data asks for it or the game was boosted. crMaxMP
            // waits until clicks are allowed, so the grant lands after the intro.
            if(Level.LData.FullMp == 1 || GameLevelManager.Instance.bBoosted)
            {
                StartCoroutine(crMaxMP());
            }
            if (GameTargeting.gameObject.activeSelf)
            {
                GameTargeting.Play(delegate {
                    GameTargeting.gameObject.SetActive(false);
                    State = GameState.Running;
                    int levelId = 0;
                    if (!GameLevelManager.Instance.IsSpecialLevel)
                    {
                        levelId = UserStatusManager.Instance.GetLastVisitedLevel();
                    }
                    else
                    {
                        levelId = GameUtility.SunflowerLevelOffset + 1 + UserStatusManager.Instance.GetSunflowerProgress();
                    }
                    // The booster tutorial is checked only for boosted games where the enter-level
                    // tutorial did not fire. The boosted flag is cleared afterwards, so it affects
                    // one start only.
                    if (!GameTutorialMain.Instance.CheckTutorialToggleEnterLevel(levelId) && GameLevelManager.Instance.bBoosted)
                    {
                        GameTutorialMain.Instance.CheckTutorialBooster(levelId);
                    }
                    GameLevelManager.Instance.bBoosted = false;
                });
            }
            else
            {
                State = GameState.Running;
            }
        }
        else if (State == GameState.Running)
        {
            // Auto-play picks a random block each frame that a click would be accepted. When the
            // node's group can pop, it does the same bookkeeping as a player tap: it pops the
            // group, marks the click and uses one move.
            if (Singleton<KeplerGlobals>.Instance.AutoPlay && CanPlayerClick())
            {
                mAutoPlayCounter = 0f;
                List<PuzzleBlock> puzzleBlocks = GetScene().PuzzleBlocks;
                PuzzleBlock pickBlock = puzzleBlocks[UnityEngine.Random.Range(0, puzzleBlocks.Count)];
                if (pickBlock.ValidBlock() && pickBlock.StayingNode != null)
                {
                    UnityEngine.Profiling.Profiler.BeginSample("Auto player");
                    PuzzlePopGroupClick group = new PuzzlePopGroupClick(pickBlock.StayingNode, 1);
                    if(group.CanPop())
                    {
                        group.Pop(true);
                        GetScene().PlayerClicked = PuzzleSceneInstance.PlayerClickType.Puzzle;
                        GameMain.Instance.AddMoveStep(1);
                    }
                    UnityEngine.Profiling.Profiler.EndSample();
                }
            }
            mAutoPlayCounter += Time.deltaTime;
            UpdateScene();
        }
        else if (State == GameState.Ending)
        {
            // Waits until the scene's state machine is idle and no node is still flying to a
            // counter. Only then is the result judged, after a 0.5 second timer.
            bool idle = GetScene().FSM.IsInState(PuzzleSceneFSM.StateUniqueId.Idle);
            bool notHasFlyingNode = !HasFlyingNode();
            bool done = idle && notHasFlyingNode;
            if (done)
            {
                
                UnityTimer.Start(this, 0.5f, delegate ()
                {
                    if (!Level.TrueForWin)
                    {
                        // On a loss, a dead board ends the game and reports the failure. Any other
                        // board offers the extra-moves view, unless that view is already open.
                        if (GetScene().CheckPanNodeState(false) == PuzzleSceneInstance.PanNodeState.Dead)
                        {
                            Singleton<BIUtility>.Instance.FailGame((int)BIUtility.FailReason.RUNOUT, GameMain.Instance.Level.GameScore, Instance.Level.GetStarsNum(), nPlusFiveCount, nHammerUseCount, Instance.Level.PlayerRoundCounter, fTotalIAP, fTotalCoinCost);
                            State = GameState.GameOver;   //lose
                        }
                        else
                        {
                            if (!PlusStepView.gameObject.activeSelf)
                            {
                                PlusStepView.Show();
                            }
                        }
                    }
                    else
                    {
                        // On a win, one ticket (special level) or one stamina point is granted
                        // before the rainbow effect. After 1 second State is set to None, and 1.8
                        // seconds after that the last-bonus phase begins.
                        if (GameLevelManager.Instance.IsSpecialLevel)
                        {
                            UserStatusManager.Instance.TryAddSunflowerTicket(1);
                        }
                        else
                        {
                            UserItemManager.Instance.TryToAddStamina(1);
                        }
                        RainbowGift.SetActive(true);
                        Singleton<GameSoundManager>.Instance.Play(SFXRainbowGife, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
                        Singleton<AdsUtility>.Instance.ResetFailCounter();
                        if (!GameLevelManager.Instance.IsSpecialLevel)
                        {
                            long ticksstart = UserStatusManager.Instance.GetLevelStartTick();
                            // The stored start tick becomes a date, and its time of day is
                            // dropped. One is added to the whole days between that midnight and
                            // now. A level started at 23:00 and won at 01:00 the next day counts 2
                            // days; starting and winning on the same day counts 1.
                            DateTime datetime = DateTime.MinValue.AddTicks(ticksstart); //ticks to datetime
                            DateTime startDay = new DateTime(datetime.Year, datetime.Month, datetime.Day); //day of level begin
                            DateTime today = UnbiasedTime.Instance.Now();
                            int days = (today - startDay).Days;
                            days++; //everday +1
                            GameDebug.Log("You use " + days + " days to finish this level");
                            UserStatusManager.Instance.SetLevelStartTick(0); //refresh ticks
                            Singleton<BIUtility>.Instance.LevelLifeTime();
                            Singleton<BIUtility>.Instance.LevelDoneTime(days);
                            Singleton<BIUtility>.Instance.FinishGame(GameMain.Instance.Level.GameScore, GameMain.Instance.Level.GetStarsNum(), nPlusFiveCount, nHammerUseCount, GameMain.Instance.Level.PlayerRoundCounter, fTotalIAP, fTotalCoinCost);
                            UserStatusManager.Instance.SetTotalFailTime(0);
                            UserStatusManager.Instance.SetTotalChallengeTime(0);
                        }
                        else
                        {
                            Singleton<BIUtility>.Instance.FinishGame(GameMain.Instance.Level.GameScore, GameMain.Instance.Level.GetStarsNum(), nPlusFiveCount, nHammerUseCount, GameMain.Instance.Level.PlayerRoundCounter, fTotalIAP, fTotalCoinCost);
                        }

                        UnityTimer.Start(this, 1.0f, delegate ()
                        {
                            State = GameState.None;
                            Singleton<UnityTimer>.Instance.StartTimer(1.8f, delegate ()
                            {
                                State = GameState.LastBonusStart;
                            });
                        });

                    }
                });
                CitrusFramework.CitrusEventManager.instance.Raise(new MusicVolumeEvent(0.7f, 1f));
                // None is set right after the timer is scheduled, so this branch runs once per
                // Ending.
                State = GameState.None;
            }

        }
        else if (State == GameState.LastBonusStart)
        {
            mLastBounsSPCounter += Time.deltaTime;
            int moveCount = Level.GetLimitCounter(LimitType.Move);
            // Each time the elapsed time passes the current interval while moves remain, the
            // interval shrinks and one bonus item is placed, using up one move. Once no moves
            // remain, the state moves to InLastBouns.
            if (moveCount > 0 && mLastBounsSPCounter > mLastBonusSpeed)
            {
                mLastBonusSpeed -= LastBonusAcc;
                if (mLastBonusSpeed < LastBonusEndSpeed)
                {
                    mLastBonusSpeed = LastBonusEndSpeed;
                }
                if (CreateALastBouns())
                {
                    mLastBounsSPCounter = 0.0f;
                    AddMoveStep(1);
                    Level.GetStepEndScore(moveCount);
                }
                else
                {
                    // With no block left for an item, 9999 is added to the move counter, which
                    // uses up the remaining moves so the next frame leaves this phase.
                    AddMoveStep(9999);
                }
            }
            else if (moveCount <= 0)
            {
                State = GameState.InLastBouns;
            }
                    


        }
        else if (State == GameState.InLastBouns)
        {
            mLastBonusLaunchingCounter += Time.deltaTime;
            List<PuzzleBlockInstance> autoPops = GetScene().GetItemBlocks(PuzzleNodeInstance.ItemType.None, false);
            // The win is finalized once no item blocks remain and the scene is idle. Until then,
            // the else branch keeps scheduling the remaining items to pop.
            if (autoPops.Count == 0 && GetScene().FSM.IsInState(PuzzleSceneFSM.StateUniqueId.Idle))
            {
                State = GameState.None;
                // Rewards are computed here, before the score top-up below. A win without stars
                // therefore falls to the repeat reward in GainLevelReward.
                mLevelRewardItems = GainLevelReward();                

                //If the level doesn't earn any star, then get one for tutorial toggle
                if(Level.GameScore < Level.LData.MLevelData.star1)
                {
                    // Raises the score to the first star threshold when it is below. For example,
                    // a score of 800 against a threshold of 1500 adds 700.
                    Level.AddScore(Level.LData.MLevelData.star1 - Level.GameScore);
                }

                Singleton<RankUtility>.Instance.ResetDefeatedFriendScore();
                List<FriendScore> friendscorecurrentList = Singleton<RankUtility>.Instance.GetCurrentFriendScoreList(Level.Id, Level.GameScore);
                
                if (GameLevelManager.Instance.IsSpecialLevel)
                {

                }
                else
                {
                    // Progress and the total-play snapshot are saved for ordinary levels only.
                    UserStatusManager.Instance.TryToSetClearedLevel(Level.Id);
                    UserStatusManager.Instance.SetTotalPlayCountBefore(UserStatusManager.Instance.GetTotalPlayCount());
                }

                Level.GetStepEndScore(1);
                if (!GameLevelManager.Instance.IsSpecialLevel)
                {
                    int star = Level.GetStarsNum();
                    // The previous star count is read before it is overwritten. The total from
                    // GetLevelStarCount is taken after saving, so it already includes this win,
                    // and newStar is the part above the old best, never negative.
                    int oriStar = UserDataManager.Instance.LevelDataSave.GetLevelStarNum(Level.Id);
                    UserDataManager.Instance.LevelDataSave.SetLevelStarNum(Level.Id, star);
                    UserDataManager.Instance.LevelDataSave.SetLevelScores(Level.Id, Level.GameScore);

                    int curStarCount = UserDataManager.Instance.LevelDataSave.GetLevelStarCount(0, GameLevelManager.Instance.GetLevelCount());
                    int newStar = Mathf.Max(star - oriStar, 0);
                    GameDataAchievement gda = GameAchievementManager.Instance.AchievementDic[0] as GameDataAchievement;
                    for (int i = 0; i < gda.Achievement.StarLevel.Count; i++)
                    {
                        int targetStarCount = gda.Achievement.StarLevel[i];

                        // A star achievement is granted when this level's new stars (those above
                        // the saved ones) push the running total from below a threshold to at or
                        // above it. With curStarCount - newStar = 8 and newStar = 3, a threshold of
                        // 10 is hit (8 < 10 ≤ 11). At most one reward is granted per win because of
                        // the break.
                        if (curStarCount - newStar < targetStarCount && curStarCount >= targetStarCount)
                        {
                            GameDebug.Log("Got star reward at achivement " + i);
                            int reward = gda.Achievement.RewardType[i];
                            int count = gda.Achievement.DiamondLevel[i];

                            // Reward 1001 adds unlimited time as count × 60, so a count of 2 adds
                            // 120. Any other reward id is added to the inventory as an item.
                            if (reward == 1001)
                            {
                                UserStatusManager.Instance.AddUnlimited(count * 60);
                            }
                            else
                            {
                                UserItemManager.Instance.AddItem(reward, count);
                            }

                            int hammerCount = 0;
                            int goldcount = 0;
                            int diamondCount = 0;
                            int unlimitedCount = 0;
                            // Exactly one tally receives the count, depending on the reward id,
                            // and all four go to the completion-reward report.
                            if (reward == 401)
                            {
                                hammerCount = count;
                            }
                            else if (reward == 1)
                            {
                                goldcount = count;
                            }
                            else if (reward == 4)
                            {
                                diamondCount = count;
                            }
                            else if(reward == 1001)
                            {
                                unlimitedCount = count;
                            }

                            Singleton<BIUtility>.Instance.GetCompleteRewards(hammerCount, goldcount, diamondCount, unlimitedCount);


                            break;
                        }
                        else if (curStarCount - newStar > targetStarCount)
                        {
                            // A threshold strictly below the previous total was passed on an
                            // earlier win, so the search moves on to the next one.
                            continue;
                        }
                        else
                        {
                            // Any other threshold that this win does not cross ends the search.
                            break;
                        }

                    }


                    // The end panel is filled here for ordinary levels only. The GameOver branch
                    // shows it later.
                    PuzzleGameEndUI.gameObject.SetActive(true);
                    PuzzleGameEndUI.SetWin(true, Level.GameScore, mLevelRewardItems, star, oriStar);
                    PuzzleGameEndUI.UpdateRank(friendscorecurrentList);
                }

                Singleton<NetworkHost>.Instance.UploadAllUserData();
                Singleton<RankUtility>.Instance.ResetFetchCount();
                Singleton<RankUtility>.Instance.StartCoroutine(Singleton<RankUtility>.Instance.crSetScore(UserStatusManager.Instance.GetLastVisitedLevel(), Level.GameScore));

                // All three timers count from 0.5 seconds after the win is finalized. With the
                // default delays, the grid hides at 1.5 seconds, the character event fires at 2.5
                // seconds and GameOver starts at 3.5 seconds.
                UnityTimer.Start(GameMain.Instance, 0.5f, delegate ()
                {
                    UnityTimer.Start(this, LastBonusHidePanDelay, delegate ()
                    {
                        PuzzleOverlayShowEvent e = new PuzzleOverlayShowEvent(false, true, true, true);
                        e.HideGrid = true;
                        CitrusFramework.CitrusEventManager.instance.Raise(e);
                    });

                    UnityTimer.Start(this, LastBonusToGameOverDelay, delegate ()
                    {
                        State = GameState.GameOver;
                    });
                    UnityTimer.Start(this, CharaTableHideDelay, delegate ()
                    {
                        CitrusFramework.CitrusEventManager.instance.Raise(new UIAllyCD.CharaUIEvent());
                    });
                });
                
            }
            else
            {
                // When the launch interval has passed, each poppable item block with no pop
                // pending is given a random delay. The delay is between 0 and 1.5 seconds when
                // five or more items remain, and between 0 and 0.5 seconds otherwise. Nodes that
                // already have a delay are skipped, so none is scheduled twice.
                if (mLastBonusLaunchingCounter > LastBounsLaunchingSpeed)
                {
                    foreach (PuzzleBlockInstance block in autoPops)
                    {
                        PuzzlePoppingMethod poppingMethod = block.StayingNode.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.SelfPop);
                        if (block.StayingNode.CanPop(poppingMethod) && block.StayingNode.AutoPopDelay.Equals(0f))
                        {
                            block.StayingNode.SceneNode.SetAutoPop(UnityEngine.Random.Range(0f, autoPops.Count >= 5 ? 1.5f : 0.5f));
                            mLastBonusLaunchingCounter = 0.0f;
                        }

                    }

                }
            }
        }
        else if (State == GameState.GameOver)
        {
            // Music is faded out. A win plays its sound 0.35 seconds later and shows the special
            // win view or the end panel. A loss only raises hide events; the fail view comes from
            // ShowGameFail.
            CitrusFramework.CitrusEventManager.instance.Raise(new MusicVolumeEvent(0f, 1f));
            if (Level.TrueForWin)
            {
                UnityTimer.Start(this, 0.35f, delegate {
                    Instance.PlayWinSound();   
                });
                if (GameLevelManager.Instance.IsSpecialLevel)
                {
                    UISunflowerWinView view = SunflowerWinView.GetComponent<UISunflowerWinView>();
                    view.Setup();
                    view.Show();
                }
                else
                {
                    PuzzleGameEndUI.Show();
                }
            }
            else
            {
                CitrusFramework.CitrusEventManager.instance.Raise(new PuzzleOverlayShowEvent(false, false, true, true));
                CitrusFramework.CitrusEventManager.instance.Raise(new UIAllyCD.CharaUIEvent());
            }
            State = GameState.None;
        }
		else if (State == GameState.Reseting)
		{
			LeaveScene ();
		}
		else if (State == GameState.Leave)
		{
			LeaveScene ();
			State = GameState.None;
		}
	}

    /// <summary>
    /// Waits until clicks are accepted, which means the intro is over and the scene is idle, before
    /// filling the MP of ally 0.
    /// </summary>
    IEnumerator crMaxMP()
    {
        while (!CanPlayerClick())
        {
            yield return null;
        }
        GetScene().GetAlly(0).ForceMaxMP();
    }

    /// <summary>
    /// Nothing is shown on a win or after an early quit. Special levels use their own fail view,
    /// and other levels get a tip chosen by DetermineTipIndex.
    /// </summary>
    public void ShowGameFail()
    {
        if (!Level.TrueForWin && !bEarlyQuit)
        {
            if(GameLevelManager.Instance.IsSpecialLevel)
            {
                UISunflowerFailView view = SunflowerFailView.GetComponent<UISunflowerFailView>();
                view.Setup();
                view.Show();
            }
            else
            {
                PuzzleGameFail.UpdateUI(DetermineTipIndex());
                PuzzleGameFail.Show();
            }
        }
    }

    /// <summary>
    /// Picks uniformly among the help kinds not used this game: 0 for skin, 1 for extra moves, 2
    /// for battle item. When all three were used, any of them can be picked. If only the skin was
    /// used, 1 and 2 each come up half the time.
    /// </summary>
    int DetermineTipIndex()
    {
        List<int> tips = new List<int>();
        if(!bHaveUsedSkin)
        {
            tips.Add(0);
        }
        if (!bHaveUsedPlusFive)
        {
            tips.Add(1);
        }
        if (!bHaveUsedBattleItem)
        {
            tips.Add(2);
        }
        if(tips.Count == 0)
        {
            tips.Add(0);
            tips.Add(1);
            tips.Add(2);
        }
        return tips[UnityEngine.Random.Range(0, tips.Count)];
    }
    void ResetTipBools()
    {
        bHaveUsedSkin = false;
        bHaveUsedPlusFive = false;
        bHaveUsedBattleItem = false;
    }
    public void UseSkin()
    {
        bHaveUsedSkin = true;
    }
    public void UsePlusFive()
    {
        bHaveUsedPlusFive = true;
    }
    public void UseBattleItem()
    {
        bHaveUsedBattleItem = true;
    }


    /// <summary>
    /// Masks the screen, waits for the fail view to close and for 0.4 seconds of closing tween,
    /// then reloads. The level chosen is the one after the highest cleared level, not Level.Id.
    /// </summary>
    public IEnumerator crRetryLevel()
    {
        ShowGlobalMask(true);
        //wait for table to be gone
        while (PuzzleGameFail.IsActive())
        {
            yield return null;
        }
        //wait for tweening
        yield return new WaitForSeconds(0.4f);

        UserStatusManager.Instance.SetLastVisitedLevel(UserStatusManager.Instance.GetClearedLevel() + 1);
        UILoadLevelManager.LoadLevle(GetFaderLayer(), true);
    }
    public IEnumerator crReturnToLoading()
    {
        //wait for table to be gone
        while (PuzzleGameFail.IsActive())
        {
            yield return null;
        }
        //wait for tweening
        yield return new WaitForSeconds(0.4f);

        UILoadLevelManager.LoadLoading(true, GetFaderLayer());
    }
    public void ResetGame()
    {
        State = GameState.Reseting;
    }

    /// <summary>
    /// Places one forced item on a random block from GetNormalBlocks. H1, V1 and Area3 are equally
    /// likely. The score is 1000 + 400 × (items placed before), so 1000, 1400, 1800 and so on.
    /// Returns false without changing anything when no block qualifies.
    /// </summary>
    protected bool CreateALastBouns(float launcingTime = 0.0f)
    {
        List<PuzzleBlockInstance> validBlocks = GetScene().GetNormalBlocks(PuzzleNodeInstance.NodeValue.None, true, null, false, null, true);
        if(validBlocks.Count > 0)
        {
            PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
            key.Force = true;
            key.Prop.Type = PuzzleNodeInstance.NodeType.Item;
            //Doing the Item-H, V, or Area3
            int itemType = UnityEngine.Random.Range(0, 3);
            switch (itemType)
            {
                case 0: key.Prop.Item = PuzzleNodeInstance.ItemType.H1; break;
                case 1: key.Prop.Item = PuzzleNodeInstance.ItemType.V1; break;
                case 2: key.Prop.Item = PuzzleNodeInstance.ItemType.Area3; break;
            }
            key.Force = true;
            PuzzleBlockInstance target = validBlocks[UnityEngine.Random.Range(0, validBlocks.Count)];
            key.GeneratingEff = "FX_LastBouns_Target";
            target.ExecuteKey(key);
            GameUtility.PlayPooledAuto("FX_LastBouns_Number", Instance.GetPopEffLayer("FX_LastBouns_Number"), LastBounsEffStartPoint.position, Vector3.one, Quaternion.identity);
            Singleton<GameSoundManager>.Instance.Play(LastBonusSFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable);

            //IncreaseScore
            int baseScore = 1000;
            // Post-increment: the first item uses 0, and the counter then reads 1 for the next
            // item.
            int plusScore = 400 * mLastBonusScoreCounter++;
            int totalPlus = baseScore + plusScore;
            Level.AddScore(totalPlus);
            // The score popup is placed half a block height above the target block's centre.
            Instance.ShowAddScore(totalPlus, target.SceneBlock.transform.parent.TransformPoint(target.SceneBlock.transform.localPosition + new Vector3(0, (Instance.GetBlockSize(0).y) * 0.5f)));
            return true;
        }
        return false;
        
	}

	#endregion

	#region Screen Picker
	/// <summary>
	/// Returns true only when a picker is set and it accepts the node.
	/// </summary>
	protected bool NotifyScreenPicker (PuzzleNodeInstance node)
	{
		if (mScreenPicker != null)
			return mScreenPicker.OnPickNode (node);
		return false;
	}
	#endregion	

	#region Gameplay
	public void ResetPuzzle ()
	{

	}
	/// <summary>
	/// Picking and Ending count as running, so clicks stay possible during a pick and until the
	/// Ending check fires.
	/// </summary>
	public bool IsGameRunning (){
		return State == GameState.Running || State == GameState.Picking || State == GameState.Ending;
	}

    public bool CanPlayerPause()
    {
        return CanPlayerClick() && !(State == GameState.Picking);
    }
    /// <summary>
    /// A click needs all of these: a running state, no pending win, an idle scene, a move limit not
    /// yet reached, and no click already in progress. Every successful pop sets PlayerClicked, so
    /// no further click passes until it reads None again.
    /// </summary>
    public bool CanPlayerClick()
    {
        return IsGameRunning() && !Level.PreWin && GetScene().IsInIdle() && !Level.ReachLimit() && GetScene().PlayerClicked == PuzzleSceneInstance.PlayerClickType.None;
    }

	/// <summary>
	/// In Running, a tap pops the node's group when both the node and the group allow it, plays the
	/// normal sound only for plain nodes that do not merge into an item, and uses one move. When
	/// the group cannot pop, an error sound plays and plain nodes shake: −5° over 0.1 s, +5° over
	/// 0.2 s, then back over 0.1 s. In Picking, the tap goes to the screen picker.
	/// </summary>
	public void OnPlayerPointerDown (PuzzleNodeInstance node)
	{
        if(!CanPlayerClick())
        {
            return;
        }
		if (State == GameState.Running)
		{
            if(node != null && node.StayingBlock != null)
            {
                if (node.CanPop(new PuzzlePoppingMethod(1, PuzzleNodeInstance.NodeValue.None, PuzzleNodeInstance.NodeType.None, PuzzlePoppingMethod.ElimitateType.PlayerClick)))
                {
                    PuzzlePopGroupClick group = new PuzzlePopGroupClick(node, 1);
                    if (group.CanPop())
                    {
                        // Running tweens on the group's nodes are killed first, so a leftover
                        // shake cannot fight the pop animation.
                        foreach(PuzzleNodeInstance n in group.PopList)
                        {
                            n.SceneNode.DOKill();
                        }
                        GameTutorialMain.Instance.CheckIsTutorialBtn((int)EntryGamePlay.Btn.POP_NODE);
                        if (node.IsNormalNode() && SFXNormalEliminate != null && !group.IsMergeToItem())
                        {
                            Singleton<GameSoundManager>.Instance.Play(SFXNormalEliminate, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
                        }
                        group.Pop(true);
                        GetScene().PlayerClicked = PuzzleSceneInstance.PlayerClickType.Puzzle;
                        GameMain.Instance.AddMoveStep(1);
                    }
                    else
                    {
                        Singleton<GameSoundManager>.Instance.Play(SFXErrorEliminate, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
                        if (node.IsNormalNode())
                        {
                            Transform t = node.SceneNode.transform;
                            Sequence action = DOTween.Sequence();
                            action.Append(t.DOLocalRotate(new Vector3(0.0f, 0.0f, node.SceneNode.GetDefaultRotation() - 5.0f), 0.1f));
                            action.Append(t.DOLocalRotate(new Vector3(0.0f, 0.0f, node.SceneNode.GetDefaultRotation() + 5.0f), 0.2f));
                            action.Append(t.DOLocalRotate(new Vector3(0.0f, 0.0f, node.SceneNode.GetDefaultRotation()), 0.1f));
                        }
                    }
                }
            }
			
		}
		else if (State == GameState.Picking)
		{
			if (NotifyScreenPicker (node))
            {
                GetScene().PlayerClicked = PuzzleSceneInstance.PlayerClickType.Item;
                GameTutorialMain.Instance.CheckIsTutorialBtn((int)EntryGamePlay.Btn.POP_NODE);
            }
				
		}
	}
    public void OnPlayerPointerUp(PuzzleNodeInstance node)
    {
    }
    /// <summary>
    /// Takes the entry cost once per Reset cycle, then uploads user data. Unlimited stamina waives
    /// the cost for ordinary levels only; special levels always spend one ticket.
    /// </summary>
    void CheckCost()
    {
        if (!haveCostLife)
        {
            haveCostLife = true;
            if (UserStatusManager.Instance.HaveUnlimitedStamina() && !GameLevelManager.Instance.IsSpecialLevel)
            {
                GameDebug.Log("Great! You have unlimited lives.");
            }
            else
            {
                GameDebug.Log("Going to cost life");
                if (GameLevelManager.Instance.IsSpecialLevel)
                {
                    UserStatusManager.Instance.TryAddSunflowerTicket(-1);
                }
                else
                {
                    int StaminaTrialCost = GameValueManager.Instance.GetValue(34).Value;
                    // When energy sits at its maximum, the stamina timer is reset before spending,
                    // so regeneration counts from this moment.
                    if (UserItemManager.Instance.GetCount(ItemType.Energy) == GameValueManager.Instance.GetValue(GameValueSection.MAX_HEART_FOR_USER).Value)
                    {
                        UserStatusManager.Instance.ResetTicks(UserStatus.StatusType.StaminaTicksUTC);
                    }
                    UserItemManager.Instance.TryRemoveItem((int)ItemType.Energy, StaminaTrialCost);
                }
            }

            Singleton<NetworkHost>.Instance.UploadAllUserData();
        }
    }

    /// <summary>
    /// Index of the next combo clip. PlayComboSFX returns it to 0 when a lower level arrives.
    /// </summary>
    int mCurrentComboLevel = 0;
    float mComboLevelCD = 0.0f;
    /// <summary>
    /// Minimum seconds between two combo sounds. Calls that arrive sooner are dropped and do not
    /// advance the index.
    /// </summary>
    [SerializeField]
    float ComboLevelThreashold = 0.1f;
    /// <summary>
    /// The level argument is used only to detect a drop, which restarts the sequence; otherwise
    /// each played sound moves one clip further, clamped at the last. With three clips and rising
    /// levels spaced past the threshold, the clips play as 0, 1, 2, 2, 2.
    /// </summary>
    public void PlayComboSFX(int level)
    {
        if(level < mCurrentComboLevel)
        {
            mCurrentComboLevel = 0;
        }
        float time = Time.time;
        if(time - mComboLevelCD > ComboLevelThreashold)
        {
            mComboLevelCD = time;
            Singleton<GameSoundManager>.Instance.Play(mCurrentComboLevel <= SFXCombo.Length - 1 ? SFXCombo[mCurrentComboLevel] : SFXCombo[SFXCombo.Length - 1], 0.1f, true, GameSoundManager.SFXPriority.Kickable);
            mCurrentComboLevel++;
        }
    }
	public void OnPlayerClick (PuzzleNodeInstance node)
	{
        
    }
	#endregion

	#region TargetCounter
    public void OnGeneratingLifeFinished()
    {
        AddCounter(TargetType.EggHouse , 1);
    }
    /// <summary>
    /// Pre and On calls come in pairs for each target kind. The Pre call passes the pending unit to
    /// Level.TryWin before the piece lands, and the On call adds it to the counter afterwards.
    /// </summary>
    public void PreNodeDropOut(PuzzleNodeInstance node)
    {
        Level.TryWin(GetTargetType(node), 1);
    }

    public void OnNodeDropOut(PuzzleNodeInstance node)
    {
        AddCounter(GetTargetType(node), 1);
    }

    public bool IsNodeAllCollect(PuzzleNodeInstance node)
    {
        return Level.CollectAllNode(GetTargetType(node));
    }

    public void PreDirtyDropOut()
    {
        Level.TryWin(TargetType.Dirty, 1);
    }

    public void OnDirtyPopped(PuzzleBlockInstance block)
    {
        AddCounter(TargetType.Dirty, 1);
    }

    public void PreFenceDropOut()
    {
        Level.TryWin(TargetType.Ice, 1);
    }

    public void OnFencePopped()
    {
        AddCounter(TargetType.Ice, 1);
    }

    public void PreJamDropOut()
    {
        Level.TryWin(TargetType.Jam, 1);
    }

    public void OnJamPopped()
    {
        AddCounter(TargetType.Jam, 1);
    }

    public void PreRocketDropOut()
    {
        Level.TryWin(TargetType.TargetRocket, 1);
    }

    public void OnRocketedPoped()
    {
        AddCounter(TargetType.TargetRocket, 1);
    }

    /// <summary>
    /// Raises the number of target pieces the level records as generated for this node's target
    /// type.
    /// </summary>
    public void TryAddTargetCounter(PuzzleNodeInstance node, int count)
    {
        Level.AddGeneratedTargetCounter(GetTargetType(node), count);
    }

    public void OnNodeListPopped(PuzzleBlockInstance block, PuzzlePopGroup group)
    {
        ShowPopGroupScore(group);
        Instance.GetScene().OnNodeListPoped(group);
    }

    /// <summary>
    /// Only TargetRocket and SunFlower map to a target here; other node types log an error. A
    /// position is returned only while the matching target still has a positive remaining count. It
    /// is taken from the first child of the counter at that index.
    /// </summary>
    public bool GetTargetPosition(PuzzleNodeInstance.NodeType type, out Vector3 pos)
    {
        pos = Vector3.zero;
        int targetIdx = Level.GetTargetIdx(GetTargetType(type));
        if (targetIdx >= 0 && Level.GetTargetCounter(targetIdx) > 0)
        {
            pos = PuzzleCounterRoot.GetChild(targetIdx).GetChild(0).position;
            return true;
        }
        return false;
    }
    public bool GetTargetPosition(PuzzleNodeInstance node, out Vector3 pos)
    {
        pos = Vector3.zero;
        int targetIdx = Level.GetTargetIdx(GetTargetType(node));
        if (targetIdx >= 0 && Level.GetTargetCounter(targetIdx) > 0)
        {
            pos = PuzzleCounterRoot.GetChild(targetIdx).GetChild(0).position;
            return true;
        }
        return false;
    }

    public bool GetLockPosition(out Vector3 pos)
    {
        pos = Vector3.zero;
        int targetIdx = Level.GetTargetIdx(TargetType.Ice);
        if (targetIdx >= 0 && Level.GetTargetCounter(targetIdx) > 0)
        {
            pos = PuzzleCounterRoot.GetChild(targetIdx).GetChild(0).position;
            return true;
        }
        return false;
    }



    public bool GetJamPosition(out Vector3 pos)
    {
        pos = Vector3.zero;
        int targetIdx = Level.GetTargetIdx(TargetType.Jam);
        if (targetIdx >= 0 && Level.GetTargetCounter(targetIdx) > 0)
        {
            pos = PuzzleCounterRoot.GetChild(targetIdx).GetChild(0).position;
            return true;
        }
        return false;
    }




     /// <summary>
     /// Unlike the other position lookups, this one does not check the remaining count. It gives
     /// the counter position whenever the level has a Dirty target.
     /// </summary>
     public bool GetDirtyTargetPosition(out Vector3 pos)
     {
         pos = Vector3.zero;
         int targetIdx = Level.GetTargetIdx(TargetType.Dirty);
         if (targetIdx >= 0)
         {
             pos = PuzzleCounterRoot.GetChild(targetIdx).GetChild(0).position;
             return true;
         }
         return false;

     }

    public void AddSunFlowerCount()
    {
       
    }
    #endregion

    #region Fly Effects

    /// <summary>
    /// Flies host along a three-point curve to target. The path runs a quarter of the way at 0.7
    /// units below the start, then three quarters of the way at that height, then to the target.
    /// The duration is multi × √(path length) / 5 + delay × FlyingStepTime. From (0,0) to (4,0) the
    /// legs are 1.22, 2 and 1.22, about 4.44 in total, giving about 0.42 seconds with multi 1 and
    /// delay 0.
    /// </summary>
    public void FlyToTarget(Vector3 target, Transform host, Callback onComplete, float delay = 0.0f, bool needSetFlyNode = true, float multi = 1.0f)
    {
        Vector3 startPos = host.position;
        // The target's z is set to the start's, so the flight stays in the host's plane.
        // Reparenting with worldPositionStays true keeps the node where it is.
        target.z = startPos.z;
        host.SetParent(NodeUpperLayer, true);
        List<Vector3> points = new List<Vector3>();
        Vector3 forward = target - host.position;
        Vector3 step1 = host.position + (forward / 4f);
        Vector3 step3 = target - (forward / 4f);
        step1.y = host.position.y - 0.7f;
        step3.y = step1.y;
        points.Add(step1);
        points.Add(step3);
        points.Add(target);
        float dis;
        dis = (target - step3).magnitude + (step3 - step1).magnitude + (step1 - host.position).magnitude;
        dis = Mathf.Pow(dis, 0.5f);
        float total = multi * dis / 5f + delay * FlyingStepTime;
        // The shrink to 0.8 starts at 70% of the flight and lasts the remaining 30%, so it ends
        // together with the path.
        UnityTimer.Start(this, 0.7f * total, delegate ()
            {
                host.DOScale(0.8f, 0.3f * total);
            });
        if (needSetFlyNode)
        {
            mFlyingTargetingNode++;
        }
        host.DOPath(points.ToArray(), total, PathType.CatmullRom, PathMode.Full3D, 10)
            .SetEase(FlyCurve).OnComplete(delegate
           {
               mFlyingTargetingNode--;
               Singleton<GameSoundManager>.Instance.Play(SFXHitCounterTarget, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
               onComplete();
           });
    }

    /// <summary>
    /// Not symmetric: a colour target accepts the plain colour and its Auto variant, but
    /// TargetTypeEquals(AutoBlue, Blue) is false. AutoUniversal accepts any Auto colour or itself,
    /// and every other target needs an exact match.
    /// </summary>
    public bool TargetTypeEquals(TargetType target, TargetType node)
    {
        if(target == TargetType.AutoUniversal)
        {
            return node == TargetType.AutoBlue || node == TargetType.AutoOrange || node == TargetType.AutoGreen || node == TargetType.AutoRed
                || node == TargetType.AutoYellow || node == TargetType.AutoPurple || node == TargetType.AutoUniversal;
        }
        else if (target == TargetType.Blue)
        {
            return node == TargetType.AutoBlue || node == TargetType.Blue;
        }
        else if (target == TargetType.Green)
        {
            return node == TargetType.AutoGreen || node == TargetType.Green;
        }
        else if (target == TargetType.Red)
        {
            return node == TargetType.AutoRed || node == TargetType.Red;
        }
        else if (target == TargetType.Orange)
        {
            return node == TargetType.AutoOrange || node == TargetType.Orange;
        }
        else if (target == TargetType.Purple)
        {
            return node == TargetType.AutoPurple || node == TargetType.Purple;
        }
        else if (target == TargetType.Yellow)
        {
            return node == TargetType.AutoYellow || node == TargetType.Yellow;
        }
        else
        {
            return node == target;
        }
    }
    #endregion

    #region For GamaPlay
    public TargetType GetTargetType(PuzzleNodeInstance.NodeType type)
    {
        switch (type)
        {
            case PuzzleNodeInstance.NodeType.TargetRocket: return TargetType.TargetRocket;
            case PuzzleNodeInstance.NodeType.SunFlower: return TargetType.Sun;
            default:
                Debug.LogError("Not Support Yet !");
                return TargetType.None;
        }
    }
    /// <summary>
    /// Combo normals map to the Auto colours and plain normals to the plain colours. Collection ids
    /// 1–4 map to the four spice types. Any value, id or item kind not listed falls through to
    /// None.
    /// </summary>
    public TargetType GetTargetType(PuzzleNodeInstance node)
    {
        switch(node.Type)
        {
            case PuzzleNodeInstance.NodeType.Normal:
                if (node.IsComboNode())
                {
                    switch (node.Value)
                    {
                        case PuzzleNodeInstance.NodeValue.Blue: return TargetType.AutoBlue;
                        case PuzzleNodeInstance.NodeValue.Green: return TargetType.AutoGreen;
                        case PuzzleNodeInstance.NodeValue.Yellow: return TargetType.AutoYellow;
                        case PuzzleNodeInstance.NodeValue.Red: return TargetType.AutoRed;
                        case PuzzleNodeInstance.NodeValue.Purple: return TargetType.AutoPurple;
                        case PuzzleNodeInstance.NodeValue.Orange: return TargetType.AutoOrange;
                    }
                }
                else
                {
                    switch (node.Value)
                    {
                        case PuzzleNodeInstance.NodeValue.Blue: return TargetType.Blue;
                        case PuzzleNodeInstance.NodeValue.Green: return TargetType.Green;
                        case PuzzleNodeInstance.NodeValue.Yellow: return TargetType.Yellow;
                        case PuzzleNodeInstance.NodeValue.Red: return TargetType.Red;
                        case PuzzleNodeInstance.NodeValue.Purple: return TargetType.Purple;
                        case PuzzleNodeInstance.NodeValue.Orange: return TargetType.Orange;
                    }
                }
                break;
            case PuzzleNodeInstance.NodeType.DropCollect:
                switch (node.GetCollectionId())
                {
                    case 1: return TargetType.Spice;
                    case 2: return TargetType.Spice2;
                    case 3: return TargetType.Spice3;
                    case 4: return TargetType.Spice4; 
                }
                break;
            case PuzzleNodeInstance.NodeType.LockedNormal: return TargetType.Ice;
            case PuzzleNodeInstance.NodeType.LockedNone: return TargetType.Cake;
            case PuzzleNodeInstance.NodeType.DropCake: return TargetType.DropCake;
            case PuzzleNodeInstance.NodeType.LockedExpanding: return TargetType.Chocolate;
            case PuzzleNodeInstance.NodeType.LockedColored: return TargetType.ColoredCake;
            case PuzzleNodeInstance.NodeType.PropBlocker: return TargetType.PropBlocker;
            case PuzzleNodeInstance.NodeType.PopToCombo: return TargetType.WrappedCombo;
            case PuzzleNodeInstance.NodeType.PopByNeighbour: return (node.Value != PuzzleNodeInstance.NodeValue.None) ? TargetType.ColorBalloon : TargetType.Egg;
            case PuzzleNodeInstance.NodeType.PoppenByItem: return TargetType.Pig;
            case PuzzleNodeInstance.NodeType.PoppenByItemLocked: return TargetType.LockedPig;
            case PuzzleNodeInstance.NodeType.Calabash: return TargetType.Calabash;
            case PuzzleNodeInstance.NodeType.Mole: return TargetType.Mole;
            case PuzzleNodeInstance.NodeType.Elephant: return TargetType.Elephant;
            case PuzzleNodeInstance.NodeType.Plant: return TargetType.Plant;
            case PuzzleNodeInstance.NodeType.MagicBall: return TargetType.MagicBall;
            case PuzzleNodeInstance.NodeType.NodeGenerator: return TargetType.EggHouse;
            case PuzzleNodeInstance.NodeType.Item:
                switch(node.Item)
                {
                    case PuzzleNodeInstance.ItemType.All: return TargetType.ItemAll;
                    case PuzzleNodeInstance.ItemType.H1:
                    case PuzzleNodeInstance.ItemType.V1: return TargetType.ItemHV;
                    case PuzzleNodeInstance.ItemType.Area3: return TargetType.ItemArea;
                }
                break;
            case PuzzleNodeInstance.NodeType.SnowMan:
                return TargetType.SnowMan;
            case PuzzleNodeInstance.NodeType.TargetRocket:
                return TargetType.TargetRocket;
            case PuzzleNodeInstance.NodeType.Owl:
                return TargetType.Owl;
            case PuzzleNodeInstance.NodeType.Balloon:
                return TargetType.Balloon;
            case PuzzleNodeInstance.NodeType.SunFlower:
                return TargetType.Sun; 
            case PuzzleNodeInstance.NodeType.Amber:
                return TargetType.Amber;
        }
        
        return TargetType.None;
    }
    public void OnSceneUpdate(PuzzleSceneUpdatePass pass)
    {
    }
    public void AddCounter(TargetType type, int count)
    {
        Level.AddCounter(type, count);
    }
    /// <summary>
    /// Only Running moves to Ending. Calls in Picking, Locking or any other state are ignored.
    /// </summary>
    public void EndGame()
    {
        if (Instance.State == GameState.Running)
        {
            Instance.State = GameState.Ending;
        }
    }
    /// <summary>
    /// Darkens the layer the picker asks for and routes taps to the picker. EndPicking clears both
    /// and sets Running regardless of the state it finds.
    /// </summary>
    public void StartPicking(ScreenPicker picker)
    {
        TweenDarkBG(0.5f, 0.5f, picker.DarkOnPanOrNode());
        mScreenPicker = picker;
        Instance.State = GameState.Picking;
    }

    public void EndPicking(ScreenPicker picker)
    {
        TweenDarkBG(0, 0, picker.DarkOnPanOrNode());
        mScreenPicker = null;
        Instance.State = GameState.Running;
    }
    public bool IsPicking()
    {
        return Instance.State == GameState.Picking;
    }
    /// <summary>
    /// With bAllowNoneState false the state always becomes Locking. With true, a None state is left
    /// as it is.
    /// </summary>
    public void LockGame(bool bAllowNoneState = false)
    {
        if(!bAllowNoneState)
        {
            Instance.State = GameState.Locking;
        }
        else if(State != GameState.None)
        {
            Instance.State = GameState.Locking;
        }
    }
    /// <summary>
    /// The given state is restored only if State is still Locking, so a change made during the
    /// lock, such as GameOver, is not overwritten.
    /// </summary>
    public void UnLockGame(GameState state, bool bAllowNoneState = false)
    {
        if(!bAllowNoneState)
        {
        }
        if (State == GameState.Locking)
        {
            Instance.State = state;
        }
    }
    /// <summary>
    /// Scores a node only while its target still has pieces left. countDict holds the remaining
    /// count per type for one batch and is decremented per node. With 2 reds remaining, three red
    /// nodes score for the first two only. A negative remaining count is stored as 0.
    /// </summary>
    int GetObjectScore(PuzzleNodeInstance node, Dictionary<TargetType, int> countDict)
    {
        TargetType targetType = GetTargetType(node);
        if (Level.CheckIsTargetType(targetType))
        {
            if (!countDict.ContainsKey(targetType))
            {
                int remain = Level.GetTargetCounter(targetType);
                countDict.Add(targetType, remain <= 0 ? 0 : remain);
            }
            if (countDict[targetType] > 0)
            {
                --countDict[targetType];

                return GameValueManager.Instance.ObjectScore(targetType);
            }
        }
        return 0;
    }
    /// <summary>
    /// A group worth 0 adds nothing and shows no popup. Otherwise the popup sits half a block above
    /// the trigger block.
    /// </summary>
    public void ShowPopGroupScore(PuzzlePopGroup popGroup)
    {
        int score = popGroup.GetPopScore();
        if(score == 0)
        {
            return;
        }
        Level.AddScore(score);
        Transform t = popGroup.TriggerBlock.SceneBlock.transform;
        Instance.ShowAddScore(score, t.parent.TransformPoint(t.localPosition + new Vector3(0, (Instance.GetBlockSize(0).y) * 0.5f)));
    }

    public void ShowAddScore(int addScore, Vector3 position)
    {
        GameObject go = LoadObject("PopupScore");
        PuzzlePopupText text = go.GetComponent<PuzzlePopupText>();
        text.ShowPopupText(addScore.ToString(), position, GetPopTxtLayer(), PuzzlePopupText.PopupType.PT_Score);
    }

    public void AddMoveStep(int step)
    {
        Level.AddLimitCounter(LimitType.Move, step);
    }

    List<KeyValuePair<GameDataItem, int>> GainAllReward()
    {
        return GainLevelReward(3);
    }

    List<KeyValuePair<GameDataItem, int>> GainLevelReward()
    {
        return GainLevelReward(Level.GetStarsNum());
    }

    /// <summary>
    /// Walks from starsNum down to 1 and grants a tier only when it is above the saved best. That
    /// best is read before Update saves the new stars, so a best of 1 followed by 3 stars grants
    /// tiers 3 and 2 only. When nothing is granted, the repeat reward is used instead. The items go
    /// straight into the inventory, and the returned list is for display.
    /// </summary>
    List<KeyValuePair<GameDataItem, int>> GainLevelReward(int starsNum)
    {
        LevelData data = GetCurrentLevelData();
        Dictionary<int, int> gainItemDic = new Dictionary<int, int>();
        int curStarsNum = UserDataManager.Instance.LevelDataSave.GetLevelStarNum(data.LevelId);
        while (starsNum > 0)
        {
            switch (starsNum)
            {
                case 3:
                    if (starsNum > curStarsNum)
                        BatchAddItem(data.MLevelData.star3Reward, data.MLevelData.star3Count, gainItemDic);
                    break;
                case 2:
                    if (starsNum > curStarsNum)
                        BatchAddItem(data.MLevelData.star2Reward, data.MLevelData.star2Count, gainItemDic);
                    break;
                case 1:
                    if (starsNum > curStarsNum)
                        BatchAddItem(data.MLevelData.star1Reward, data.MLevelData.star1Count, gainItemDic);
                    break;
            }
            starsNum--;
        }
        //Check for missing reward, case:Win by player success count, get zero star then win. 
        if(gainItemDic.Count <= 0)
        {
            // Also covers wins that improve nothing, not only zero-star wins.
            BatchAddItem(data.MLevelData.repeatReward, data.MLevelData.repeatCount, gainItemDic);
        }
        List<KeyValuePair<GameDataItem, int>> ret = new List<KeyValuePair<GameDataItem, int>>(gainItemDic.Count);
        foreach(KeyValuePair<int, int> pair in gainItemDic)
        {
            GameDataItem item = GameItemManager.Instance.GetItem(pair.Key);
            KeyValuePair<GameDataItem, int> kv = new KeyValuePair<GameDataItem, int>(item, pair.Value);
            ret.Add(kv);
            UserItemManager.Instance.AddItem(pair.Key, pair.Value);
        }
        return ret;
    }

    /// <summary>
    /// Ids and counts are paired by index, so counts must be at least as long as ids.
    /// </summary>
    void BatchAddItem(List<int> ids, List<int> counts, Dictionary<int, int> gainItemDic)
    {
        for(int i = 0; i < ids.Count; ++i)
        {
            AddItem(ids[i], counts[i], gainItemDic);
        }
    }

    /// <summary>
    /// Counts of 0 or less are skipped. Amounts for the same item add up under the id of the item
    /// returned by GetItem.
    /// </summary>
    void AddItem(int id, int count, Dictionary<int, int> gainItemDic)
    {
        if (count > 0)
        {
            GameDataItem item = GameItemManager.Instance.GetItem(id);
            
            if (id > 1000 && UserItemManager.Instance.HasAllAllyPieces(item.Value))
            {
            }

            if (gainItemDic.ContainsKey(item.Id))
                gainItemDic[item.Id] = gainItemDic[item.Id] + count;
            else
                gainItemDic.Add(item.Id, count);
        }
    }
    #endregion

    #region HUD
    public void ShowFriendView ()
	{
        puzzleHub.ShowBottomView(false);
	}
	public void PostCloseFriendView()
	{
        puzzleHub.ShowBottomView(true);
    }
    /// <summary>
    /// Opens only when a click would be accepted, then reports the settings button to the tutorial.
    /// </summary>
    public void ShowPauseView(bool isShow=true)
    {
        if(!CanPlayerClick())
        {
            return;
        }
        SettingView.GetComponent<UISettingView>().Show();
        GameTutorialMain.Instance.CheckIsTutorialBtn((int)EntryGamePlay.Btn.SETTING);
    }
    public void ShowShareWithId(int id)
    {
        shareView.SetUpInformation(id);
        shareView.Show();
    }
    public void ShowPassFriendShareView(int id)
    {
        passFriendShareView.SetUpDefeatFriendInformation(id);
        passFriendShareView.Show();
    }
    public void SetMusic(bool b)
    {
        
    }
    public void SetSound(bool b)
    {
        
    }
    #region Fly Effect
    /// <summary>
    /// Used for flights not started through FlyToTarget. Ending waits for the count to return to
    /// zero.
    /// </summary>
    public void AddFlyingNode(int addCount)
    {
        mFlyingTargetingNode += addCount;
    }

    public bool HasFlyingNode()
    {
        return mFlyingTargetingNode != 0;
    }
    #endregion

    #region Pet Event
    public void OnPetSkillCasting(float x = 0.0f, float y = 0.0f)
    {
        
    }

    public void TouchPet()
    {
        if(Instance.CanPlayerClick())
        {
            
        }
    }
    #endregion

    #endregion

    #region Pan

    public Vector2 GetBlockSize(int scene=0)
    {
        return GetScene(scene).GameScene.BlockGrids.cellSize;
    }

    /// <summary>
    /// Moves a node under the NodeMask child whose index is its block's row, keeping its world
    /// position. Highlighted nodes and nodes already under that row are left alone. NodeMask needs
    /// a child for every row.
    /// </summary>
    public void SetRow(GamePuzzleNode node)
    {
        if (IsHilited(node.gameObject))
        {
            return;
        }
        Transform newParent = NodeMask.transform.GetChild(node.NodeInstance.StayingBlock.Coord.y);
        if (node.transform.parent == newParent)
        {
            return;
        }
        if (node.transform.parent != newParent)
        {
            node.transform.SetParent(newParent, true);
        }
    }
    #endregion

    #region effect
    /// <summary>
    /// panOrNode true picks the pan overlay, false the background overlay. The overlay is activated
    /// before a fade in, and it is deactivated only after a fade ending at exactly 0. Only alpha
    /// changes; the colour is kept.
    /// </summary>
    public void TweenDarkBG(float targetAlpha, float duration=0.5f, bool panOrNode=true)
    {
        Image darker = !panOrNode ? BGDarker : BGDarkerPan;
        if (targetAlpha > 0)
        {
            darker.gameObject.SetActive(true);
        }
        Color c = darker.color;
        c.a = targetAlpha;
        darker.DOColor(c, duration).OnComplete(delegate {
            if (targetAlpha.Equals(0f))
            {
                darker.gameObject.SetActive(false);
            }
        });
    }
    #endregion

    public void PetEntry()
    {
    }

    #region sound
    public void PlayWinSound()
    {
        Singleton<GameSoundManager>.Instance.Play(SFXWin, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
    }

    public void PlayLoseSound()
    {
        Singleton<GameSoundManager>.Instance.Play(SFXLose, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
    }

    public void PlayBeltSFX()
    {
        Singleton<GameSoundManager>.Instance.Play(BeltSFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
    }
    #endregion

    public override bool HaveMessage()
    {
        return _commonPopupView != null && PoolBoss.IsActive(_commonPopupView);
    }

    /// <summary>
    /// Named effect containers under TopLayer's first child, created once per key and reused.
    /// TopLayer is not among the layers Reset clears, so the cached transforms stay valid across
    /// boards.
    /// </summary>
    Dictionary<string, Transform> mEffRoots = new Dictionary<string, Transform>();
    public Transform GetPopEffLayer(string key = "default")
    {
        if(mEffRoots.ContainsKey(key))
        {
            return mEffRoots[key];
        }
        GameObject go = new GameObject(key);
        go.transform.SetParent(TopLayer.GetChild(0), false);
        mEffRoots.Add(key, go.transform);
        return go.transform;
    }

    /// <summary>
    /// TopLayer's second child holds score and other popup texts.
    /// </summary>
    public Transform GetPopTxtLayer()
    {
        return TopLayer.GetChild(1);
    }

    /// <summary>
    /// Shows the chest and waits until it is closed before opening the skin collection for the pet.
    /// </summary>
    public IEnumerator CollectSkin(int petId)
    {
        ShowChestView();
        while(ChestView.activeSelf)
        {
            yield return null;
        }
        SkinCollectionView.GetComponent<UISkinCollectionView>().UpdateInformation(petId);
    }
    public void ShowGlobalMask(bool bShow)
    {
        GlobalMask.SetActive(bShow);
    }
    /// <summary>
    /// Counts the active counters that are close to done: a spice with exactly 1 left, a plain
    /// colour with 1–10 left, any other type with 1–3 left. Returns true only when exactly one
    /// counter qualifies, so red at 5 and ice at 2 give false. GetComponentsInChildren skips
    /// inactive counters by default, so hidden slots never count.
    /// </summary>
    public bool AlmostReachGoal()
    {
        PuzzleCounter[] counters = PuzzleCounterRoot.GetComponentsInChildren<PuzzleCounter>();

        int counter = 0;
        for(int i = 0; i < counters.Length; ++i)
        {
            int remain = Instance.Level.GetTargetCounter(counters[i].TargetId);
            bool bSpice = IsSpiceType(counters[i].Type);
            bool bNormal = IsNormalType(counters[i].Type);
            if (bSpice && remain == 1)
            {
                counter++;
            }
            else if (bNormal && remain >= 1 && remain <= 10)
            {
                counter++;
            }
            else if (!bSpice && !bNormal && remain >= 1 && remain <= 3)
            {
                counter++;
            }
            
        }
        if(counter == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The first sound plays at once. After ShuffleDitherDelay seconds, the second sound plays and
    /// the pan shakes.
    /// </summary>
    public void ShowShuffle()
    {
        Singleton<GameSoundManager>.Instance.Play(SFXShowShuffle, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
        UnityTimer.Start(this, ShuffleDitherDelay, delegate ()
        {
            Singleton<GameSoundManager>.Instance.Play(SFXDoShuffle, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
            DitherPan();
        });
    }

    public void PlayLandSFX()
    {
        if(mLandingSFXCD > LandingThreashold)
        {
            Singleton<GameSoundManager>.Instance.Play(SFXLanding, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
            mLandingSFXCD = 0.0f;
        }
    }
    static bool LevelContainMonkey(int levelId)
    {
        return levelId >= 1;
    }

    static bool LevelContainElephant(int levelId)
    {
        return levelId >= 1;
    }

    public void ShowRatingView()
    {
        RatingView.GetComponent<UIRating>().Show();
    }

    /// <summary>
    /// Post-win flows share one shape: wait for the end panel to close, show a view and wait for it
    /// to close, pause, grant any pending coin reward, wait for its message, then quit and report a
    /// new start. The pending reward is set to 0 before coins are added, so it is granted once.
    /// </summary>
    public IEnumerator crRating()
    {
        while (PuzzleGameEndUI.gameObject.activeSelf)
        {
            yield return null;
        }
        UserStatusManager.Instance.SetRatingMaxLevel(UserStatusManager.Instance.GetClearedLevel());
        ShowRatingView();
        while (RatingView.activeSelf)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        int ratingReward = UserStatusManager.Instance.GetRatingReward();
        if (ratingReward > 0)
        {
            UserStatusManager.Instance.SetRatingReward(0);
            Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.earnGoldSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
            UserItemManager.Instance.AddItem((int)ItemType.Coin, ratingReward);
            CitrusFramework.CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
            CitrusFramework.CitrusEventManager.instance.Raise(new ShowRewardEvent((int)ItemType.Coin, ratingReward));

            while (HaveMessage())
            {
                yield return null;
            }
        }
        Quit();
        Singleton<BIUtility>.Instance.StartGame(1);
    }

    /// <summary>
    /// Also waits for the diamond view, which may be opened from the no-ads view, before leaving.
    /// </summary>
    public IEnumerator crRemoveAds()
    {
        while (PuzzleGameEndUI.gameObject.activeSelf)
        {
            yield return null;
        }
        NoAdsView.GetComponent<UINoAdsView>().Show();
        while (NoAdsView.activeSelf)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        while (_diamondView != null && PoolBoss.IsActive(_diamondView))
        {
            yield return null;
        }
        Quit();
        Singleton<BIUtility>.Instance.StartGame(1);
    }

    public IEnumerator crFBLiking()
    {
        while (PuzzleGameEndUI.gameObject.activeSelf)
        {
            yield return null;
        }
        FBLikeView.GetComponent<UIFBLikeView>().Show();
        while (FBLikeView.activeSelf)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        int reward = UserStatusManager.Instance.GetFBLikeReward();
        if (reward > 0)
        {
            UserStatusManager.Instance.SetFBLikeReward(0);
            Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.earnGoldSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
            UserItemManager.Instance.AddItem((int)ItemType.Coin, reward);
            CitrusFramework.CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
            CitrusFramework.CitrusEventManager.instance.Raise(new ShowRewardEvent((int)ItemType.Coin, reward));

            while (HaveMessage())
            {
                yield return null;
            }
        }
        Quit();
        Singleton<BIUtility>.Instance.StartGame(1);
    }

    public IEnumerator crCardSale()
    {
        while (PuzzleGameEndUI.gameObject.activeSelf)
        {
            yield return null;
        }
        UIWeeklyCardSaleView view = WeeklyCardSaleView.GetComponent<UIWeeklyCardSaleView>();
        view.SetupView(UIWeeklyCardSaleView.ViewMode.WeeklyCard);
        view.Show();
        while (WeeklyCardSaleView.activeSelf)
        {
            yield return null;
        }
        Quit();
        Singleton<BIUtility>.Instance.StartGame(1);
    }

    public IEnumerator crFBTrigger()
    {
        while (PuzzleGameEndUI.gameObject.activeSelf)
        {
            yield return null;
        }
        UIFBConnectView view = FBConnectView.GetComponent<UIFBConnectView>();
        view.Show();
        while (FBConnectView.activeSelf)
        {
            yield return null;
        }
        Quit();
        Singleton<BIUtility>.Instance.StartGame(1);
    }

    /// <summary>
    /// Raised by Reset before StartGame runs.
    /// </summary>
    public class GameResetEvent : CitrusGameEvent
    {
    }

    /// <summary>
    /// Raised by Reset after StartGame has built the board.
    /// </summary>
    public class GameStartEvent : CitrusGameEvent
    {
    }

    /// <summary>
    /// Update acts on Starting, Running, Ending, LastBonusStart, InLastBouns, GameOver, Reseting
    /// and Leave. None, Enter, Picking and Locking are idle there.
    /// </summary>
    public enum GameState
    {
        None = -1,
        Enter = 0,
        Starting = 1,
        Running = 2,
        Reseting = 3,
        Picking = 4,
        Locking = 5,
        Ending = 6,
        LastBonusStart = 7,
        InLastBouns = 8,
        GameOver = 9,
        Leave = 10,
    }

    public enum LimitType
    {
        None = -1,
        Move = 0,
        Timer = 1,
        Count = 2,
    }

    public enum PuzzleNodeType
    {
        None = -1,
        Blue = 0,
        Green = 1,
        Purple = 2,
        Red = 3,
        Yellow = 4,
        Spice = 5,
        Ice = 6,
        Egg = 7,
        ItemH = 8,
        Dirty = 9,
        Cake = 10,
    }

    /// <summary>
    /// OnPickNode returns true when the pick is consumed, which then counts as an item click.
    /// DarkOnPanOrNode chooses which overlay StartPicking and EndPicking fade.
    /// </summary>
    public interface ScreenPicker
    {
        bool OnPickNode(PuzzleNodeInstance node);
        bool DarkOnPanOrNode();
    }

    public enum SubLevelBonusType
    {
        None = -1,
        Move = 0,
        Timer = 1,
        Score = 2,
    }

    /// <summary>
    /// Values run from Blue = 0 to Amber = 46, and Count is 47, one more than the highest member.
    /// </summary>
    public enum TargetType
    {
        None = -1,
        Blue = 0,
        Green = 1,
        Purple = 2,
        Red = 3,
        Yellow = 4,
        Orange = 5,
        AutoBlue = 6,
        AutoRed = 7,
        AutoGreen = 8,
        AutoYellow = 9,
        AutoOrange = 10,
        AutoPurple = 11,
        Spice = 12,
        Ice = 13,
        Egg = 14,
        Dummy = 15,
        Dirty = 16,
        Cake = 17,
        Chocolate = 18,
        Score = 19,
        ColoredCake = 20,
        Pig = 21,
        Calabash = 22,
        Mole = 23,
        Plant = 24,
        EggHouse = 25,
        ColorBalloon = 26,
        PropBlocker = 27,
        WrappedCombo = 28,
        AutoUniversal = 29,
        Elephant = 30,
        MagicBall = 31,
        Jam = 32,
        Spice2 = 33,
        Spice3 = 34,
        Spice4 = 35,
        ItemHV = 36,
        ItemArea = 37,
        ItemAll = 38,
        LockedPig = 39,
        SnowMan = 40,
        TargetRocket = 41,
        Owl = 42,
        DropCake = 43,
        Balloon = 44,
        Sun = 45,
        Amber = 46,
        Count = 47,
    }
}
#endregion gameMain
