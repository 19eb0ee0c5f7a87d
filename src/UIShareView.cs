/*
 * Defines the event raised when a share flow ends, and the share panel that fills in level or
 * beaten-friend details and starts a Facebook share. SetUpInformation or
 * SetUpDefeatFriendInformation runs first, storing the level id and friend name that the share
 * methods pass to NetworkHost.TryToShare. Closing raises ShareFinishedEvent with mode None, and
 * while enabled the view reacts to any such event by disabling its buttons.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using DG.Tweening;
using CitrusFramework;

public class ShareFinishedEvent : CitrusGameEvent
{
	/// <summary>
	/// The kind of share that ended. Close uses None.
	/// </summary>
	public FacebookShareMode mode;

	public ShareFinishedEvent(FacebookShareMode shareMode)
	{
		mode = shareMode;
	}
}

public class UIShareView : UIMoveAnimationView
{

	public Text levelInfo;
	public Sprite defaultSprite;

	public Image selfImage;
	public Image friendImage;
	public Text selfScore;
	public Text friendName;
	public Text friendScore;
	/// <summary>
	/// Stays empty until SetUpDefeatFriendInformation fills it, and ShareDefeatFriend passes it on
	/// unchanged.
	/// </summary>
	string defeatFriendName=string.Empty;
	int levelId;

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
		CitrusEventManager.instance.AddListener<ShareFinishedEvent> (OnShareFinishedEvent);
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<ShareFinishedEvent> (OnShareFinishedEvent);
	}

	public void SetUpInformation(int id)
	{
		Singleton<BIUtility>.Instance.ShareContent ("level_page");
		levelId = id;
		levelInfo.text = "Level " + id.ToString () + " Completed!";
	}

	public void SetUpDefeatFriendInformation(int id)
	{
		Singleton<BIUtility>.Instance.ShareContent ("friend_beaten_page");
		levelId = id;
		levelInfo.text = "Friend beaten at level " + id.ToString () + " !";
		FriendScore fscore = Singleton<RankUtility>.Instance.GetDefeatedFriendScore();
		defeatFriendName = fscore.Name;
		friendName.text = defeatFriendName;
		friendScore.text = fscore.Score;
		// Both portraits are first reset to the default sprite, then NetworkHost coroutines load
		// the real images. The bool argument is true for the player and false for the friend.
		friendImage.sprite = defaultSprite;
		Singleton<NetworkHost>.Instance.StartCoroutine(Singleton<NetworkHost>.Instance.UpdateImage(fscore.Image, friendImage, false, fscore.UDID));

		// The player's score shown here is the saved score for the same level id.
		selfScore.text = UserDataManager.Instance.LevelDataSave.GetLevelScores(id).ToString();
		selfImage.sprite = defaultSprite;
		Singleton<NetworkHost>.Instance.StartCoroutine(Singleton<NetworkHost>.Instance.UpdateImage(UserStatusManager.Instance.GetIconUrl(), 
			selfImage, true, UserStatusManager.Instance.GetCurrentUserFBId()));
	}

	public void ShareNewRecord()
	{
		Singleton<NetworkHost>.Instance.TryToShare(FacebookShareMode.PassLevel,levelId, 0,string.Empty);
		Singleton<BIUtility>.Instance.ShareContent ("share_levels");
	}

	public void ShareDefeatFriend()
	{
		Singleton<NetworkHost>.Instance.TryToShare(FacebookShareMode.PassFriend, levelId, 0, defeatFriendName);
		Singleton<BIUtility>.Instance.ShareContent ("share_friends_beaten");
	}

	public override void Close ()
	{
		// Only raises ShareFinishedEvent with mode None; the base Close is not called here.
		CitrusEventManager.instance.Raise (new ShareFinishedEvent (FacebookShareMode.None));
	}

	void OnShareFinishedEvent(ShareFinishedEvent e)
	{
		ToggleButtonActive (false);
	}
}
