/*
 * A level button on the map. It opens the level-load view when the level is playable, and shows
 * the level's number, stars, top sprite and a circle marking the level to play next. It can also
 * show the avatar of a friend who reached this level. Refresh(levelId) sets Id and the reward
 * data, so it has to run before clicks or icon-move events mean anything. The friend-icon listener
 * lives from Start to OnDestroy, while the reward and icon-move listeners exist only while the
 * object is enabled. Each frame, Update hides every child while the button is above or below the
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CitrusFramework;
using BattleCombat;

public class GameLevel : MonoBehaviourEx
{
    public Transform numberText;
    public Image starsImg;
    public Image TopImg;

    public GameObject RewardAnimPrefab;   
    /// <summary>
    /// Id stays -1 until Refresh assigns the real level number.
    /// </summary>
    [HideInInspector]
    public int Id = -1;
    public GameObject circleEffect;
    public GameObject unlockEffect;

    public GameObject friendProgress;
    public Image friendImage;

    void Awake()
    {
        // Only the first Button found on this object or its children gets the click handler.
        GetComponentInChildren<Button>().onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        GameTutorialMain.Instance.CheckIsTutorialBtn(TutorialButtonClickLevelButton);
        // A level is playable when Id is at most one past the highest cleared level. For example,
        // with 12 cleared, levels up to 13 open the load view and 14 is ignored.
        if(Id <= UserStatusManager.Instance.GetClearedLevel()+1)
        {
            // While the menu locks the screen, the click is swallowed after the tutorial check has
            // already run.
            if (!GameMenuMain.Instance.bLockScreen)
            {
                GameMenuMain.Instance.ShowLoadLevelView(this);
            }
        }
    }

    void Start()
    {
        // This listener is added in Start and removed in OnDestroy, so it keeps working while the
        // object is disabled, unlike the three added in OnEnable.
        CitrusEventManager.instance.AddListener<RefreshFriendIcon>(OnRefreshFriendIcon);
    }

    void OnDestroy()
    {
        CitrusEventManager.instance.RemoveListener<RefreshFriendIcon>(OnRefreshFriendIcon);
    }

    private void OnEnable()
    {
        // Every enable starts with the unlock effect hidden, whatever state it was left in.
        unlockEffect.SetActive(false);

        CitrusEventManager.instance.AddListener<MapRewardCollectEvent>(OnMapRewardCollectEvent);
        CitrusEventManager.instance.AddListener<IconMoveFinishEvent>(OnIconMoveFinishEvent);
        CitrusEventManager.instance.AddListener<IconMoveStartEvent>(OnIconMoveStartEvent);
    }

    private void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<MapRewardCollectEvent>(OnMapRewardCollectEvent);
        CitrusEventManager.instance.RemoveListener<IconMoveFinishEvent>(OnIconMoveFinishEvent);
        CitrusEventManager.instance.RemoveListener<IconMoveStartEvent>(OnIconMoveStartEvent);
    }

    private void OnRefreshFriendIcon(RefreshFriendIcon e)
    {
        RefreshFriendProgress();
    }

    private void RefreshFriendProgress()
    {
        // FriendProgress maps a level id to a friend id. With no entry for this level, the friend
        // marker is hidden.
        if(UserSocialManager.Instance.SocialSave.FriendProgress.ContainsKey(Id))
        {
            friendProgress.SetActive(true);

            string friendId = UserSocialManager.Instance.SocialSave.FriendProgress[Id];
            Dictionary<string, object> dict = UserSocialManager.Instance.SocialSave.CurrentFriendDictionary;
            // If the friend id is missing from the current friend dictionary, the marker is still
            // shown but its image is not reloaded.
            if(dict.ContainsKey(friendId))
            {
                // The avatar URL is read through nested dictionaries: friend, then "picture", then
                // "data", then "url".
                Dictionary<string, object> friend = dict[friendId] as Dictionary<string, object>;
                Dictionary<string, object> picture = friend["picture"] as Dictionary<string, object>;
                Dictionary<string, object> data = picture["data"] as Dictionary<string, object>;
                // The download coroutine runs on the NetworkHost singleton rather than on this
                // object, and writes into friendImage when it finishes.
                Singleton<NetworkHost>.Instance.StartCoroutine(Singleton<NetworkHost>.Instance.UpdateImage(data["url"] as string, friendImage));
            }

        }
        else
        {
            friendProgress.SetActive(false);
        }
    }

    private void Update()
    {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
        // Only the vertical screen bounds are tested, so a button off to the side still counts as
        // on screen.
        bool inScreen = (screenPoint.y > 0) && (screenPoint.y < Screen.height);

        //控制子节点的显示
        for (int index = 0; index < transform.childCount; index++)
        {
            Transform child = transform.GetChild(index);
            child.gameObject.SetActive(inScreen);
        }
    }

    public void ShowMapReward()
    {
        // Unlike OnClick, a locked screen returns here before the tutorial check runs.
        if (GameMenuMain.Instance.bLockScreen)
        {
            return;
        }

        GameTutorialMain.Instance.CheckIsTutorialBtn(TutorialButtonClickLevelButton);
        // Nothing happens without reward data or with an empty reward list. Only the first reward
        // item decides which branch runs.
        if (rewardData != null && rewardData.mapReward.Content.Count > 0)
        {
            if (GameItemManager.Instance.GetItem(rewardData.mapReward.Content[0]).Type == ProductType.Avatar)
            {
                GameMenuMain.Instance.ShowMapRewardView(Id);
            }
            else
            {
                GameMenuMain.Instance.ShowMessage("Map_Reward_Des");
            }
        }
    }

    private const float TopGroupHalfHeight = 30f;
    private GameDataMapReward rewardData;

    private void OnMapRewardCollectEvent(MapRewardCollectEvent e)
    {
    }

    /// <summary>
    /// Binds this button to a level and rebuilds all of its visuals from the current user progress.
    /// </summary>
    public void Refresh(int levelId)
    {
        Id = levelId;
        rewardData = GameDataMapReward.ForLevel(levelId);

        int clearLevel = UserStatusManager.Instance.GetClearedLevel();

        bool needUnlockEnteringMap = GameMenuMain.Instance.NeedUnlockEnteringMap(clearLevel);
        // While moving to the next level, or while a map unlock is pending, the circle stays on
        // the cleared level. Otherwise it sits on the next one. For example, with 7 cleared it
        // normally circles 8, but circles 7 during the move until OnIconMoveFinishEvent shifts it
        // to 8.
        if (GameLevelManager.Instance.GoToNextLevel || needUnlockEnteringMap)
        {
            this.circleEffect.SetActive(Id == clearLevel);
        }
        else
        {
            this.circleEffect.SetActive(Id == clearLevel + 1);
        }
        this.TopImg.sprite = GameMenuMain.Instance.GetLevelSprite(levelId);
        this.TopImg.SetNativeSize();
        AddLevelNumAndStars();

        RefreshFriendProgress();
    }

    public void OnIconMoveFinishEvent(IconMoveFinishEvent e)
    {
        int clearLevel = UserStatusManager.Instance.GetClearedLevel();
        // When the icon finishes moving, the circle moves from the last cleared level to the next
        // one.
        if (Id == clearLevel + 1)
        {      
            this.circleEffect.SetActive(true);

        }
        else if(Id == clearLevel)
        {
            this.circleEffect.SetActive(false);
        }
    }

    public void OnIconMoveStartEvent(IconMoveStartEvent e)
    {
        int clearLevel = UserStatusManager.Instance.GetClearedLevel();
        // When the icon starts moving, only the next playable level plays its unlock effect for
        // 1.5 seconds. It also clears GoToNextLevel and reloads its sprite.
        if (Id == clearLevel + 1)
        {
            this.unlockEffect.SetActive(true);
            UnityTimer.Start(this, 1.5f, delegate
            {
                this.unlockEffect.SetActive(false);
            });

            GameLevelManager.Instance.GoToNextLevel = false;
            this.TopImg.sprite = GameMenuMain.Instance.GetLevelSprite(Id);
        }
    }

    public void UpdateTopGroup()
    {
    }
    

    protected void AddLevelNumAndStars()
    {
        numberText.GetComponent<Text>().text = Id.ToString();
        Shadow effect = numberText.GetComponent<Shadow>();
        int clearLevel = UserStatusManager.Instance.GetClearedLevel();
        // Cleared levels show their star sprite only if they have at least one star, and get a
        // green shadow. Uncleared levels show no stars and get a grey shadow.
        if (Id <= clearLevel)
        {
            int starNum = UserDataManager.Instance.LevelDataSave.GetLevelStarNum(Id);
            if (starNum > 0)
            {
                this.starsImg.enabled = true;
                starsImg.sprite = GameMenuMain.Instance.GetlevelStarSprite(starNum);
                starsImg.SetNativeSize();
            }
            else
            {
                this.starsImg.enabled = false;
            }

            effect.effectColor = new Color(0.16f, 0.52f, 0.17f);
        }
        else
        {
            this.starsImg.enabled = false;
            effect.effectColor = new Color(0.29f, 0.29f, 0.29f);
        }
    }

    public float PlayLevelRewardAnimation()
    {
        // Always returns 0.
        return 0.0f;
    }

    /// <summary>
    /// This id is passed to the tutorial check on both OnClick and ShowMapReward.
    /// </summary>
    const int TutorialButtonClickLevelButton = 1;
}
