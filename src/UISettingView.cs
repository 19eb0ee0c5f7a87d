/*
 * Drives the settings panel: it mirrors the saved music, sound and notification toggles into
 * paired on/off buttons, picks one of two button layouts depending on whether a rewarded ad can be
 * watched, and handles retry, quit, feedback, theme and free-coin actions. Event listeners are
 * added in OnEnable and removed in OnDisable, so theme and restore-window events only reach the
 * panel while it is enabled. Starting a level goes through TryStartLevel or TryStartSpecialLevel.
 * When lives or tickets are short, a restore window opens and bPendingStart records the request so
 * the matching post-close event can retry once. Retry and quit both record failure statistics,
 * close the panel and hand control to a GameMain coroutine.
 */
using UnityEngine;
using System;
using Facebook.Unity;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using CitrusFramework;

public class UISettingView : UIMoveAnimationView
{
	/// <summary>
	/// In each pair, index 0 is shown when the setting is on and index 1 when it is off. MusicBtn
	/// and SoundBtn read the current state from which of the two is active, so both entries must be
	/// assigned.
	/// </summary>
	public List<Button> Musics;
	public List<Button> Sounds;
	public GameObject SettingMark;
	public Text VersionNumber;

	public GameObject RetryGroup;
	public GameObject QuitGroup;
	public GameObject FreeCoinGroup;
	public GameObject MusicGroup;
	public GameObject SoundGroup;

	/// <summary>
	/// Set when a start attempt fails and a restore window is opened. The restore post-close
	/// handlers read it to retry once and then clear it.
	/// </summary>
	bool bPendingStart = false;
	public 
		GameObject newLabel;
	// Use this for initialization
	void Start ()
	{
		// The notification mark is optional. The music and sound pairs are required and are synced
		// from the saved toggles so that exactly one button of each pair shows.
		if (SettingMark != null) {
			SettingMark.SetActive (UserStatusManager.Instance.GetNotificationToggle());
		}
		bool b = UserStatusManager.Instance.GetMusicToggle ();
		Musics [0].gameObject.SetActive (b);
		Musics [1].gameObject.SetActive (!b);
		b = UserStatusManager.Instance.GetSoundToggle ();
		Sounds [0].gameObject.SetActive (b);
		Sounds [1].gameObject.SetActive (!b);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public override void Show ()
	{
		base.Show ();

	}

	void OnEnable ()
	{
		CitrusEventManager.instance.AddListener<RestoreLifePostCloseEvent> (OnRestoreLifePostCloseEvent);
		CitrusEventManager.instance.AddListener<RestoreTicketPostCloseEvent> (OnRestoreTicketPostCloseEvent);
		CitrusEventManager.instance.AddListener<ThemeUpdateEvent> (OnThemeUpdateEvent);
		CitrusEventManager.instance.AddListener<EnterThemeEvent> (OnEnterThemeEvent);
		// Runs on every enable, so the ad-dependent layout, the new-theme label and the version
		// text are refreshed each time the panel reappears.
		UpdateUI ();
	}

	void OnDisable ()
	{
		CitrusEventManager.instance.RemoveListener<RestoreLifePostCloseEvent> (OnRestoreLifePostCloseEvent);
		CitrusEventManager.instance.RemoveListener<RestoreTicketPostCloseEvent> (OnRestoreTicketPostCloseEvent);
		CitrusEventManager.instance.RemoveListener<ThemeUpdateEvent> (OnThemeUpdateEvent);
		CitrusEventManager.instance.RemoveListener<EnterThemeEvent> (OnEnterThemeEvent);
	}

	void OnThemeUpdateEvent(ThemeUpdateEvent e)
	{
		RefreshDecoration ();
	}

	void OnEnterThemeEvent(EnterThemeEvent e)
	{
		SetNewLabel ();
	}

	void SetNewLabel()
	{
		if (newLabel != null) {
			// The label shows only while the saved last theme count is below the number of entries
			// in the network host's theme list. For example, 3 of 5 shows it and 5 of 5 hides it.
			newLabel.SetActive (UserStatusManager.Instance.GetLastThemeCount () < Singleton<NetworkHost>.Instance.GameThemeArray.Count);
		}
	}

	void UpdateUI()
	{
		// The ad check decides whether the free-coin group shows and which fixed layout is used.
		// Repositioning only happens when FreeCoinGroup is assigned, and in that case the retry,
		// quit, music and sound groups must all be assigned too.
		bool bShowFreeCoin = UIDiamondView.CanWatchAd();
		if (FreeCoinGroup != null) {
			FreeCoinGroup.SetActive (bShowFreeCoin);
			if (bShowFreeCoin) {
				Singleton<BIUtility>.Instance.PreWatchAd("coin_empty");
			}
			// Example: with an ad available, retry sits at y 116.54 and quit at -78, leaving room
			// for the free-coin group. Without an ad they move up to 303.4 and 69.6.
			RetryGroup.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, bShowFreeCoin ? 116.54f : 303.4f);
			QuitGroup.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, bShowFreeCoin ? -78f : 69.6f);
			MusicGroup.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (127.2f, bShowFreeCoin ? -369.7f : -228.4f);
			SoundGroup.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-117.2f, bShowFreeCoin ? -376.8f : -234.1f);
		}

		SetNewLabel ();
		if (VersionNumber != null) {
			// Joins the app version, the AB test id and the bundle version with underscores after
			// the "Version:" prefix.
			VersionNumber.text = "Version:" + Application.version + "_" + UserStatusManager.Instance.GetABTestId () + "_" + Singleton<GameAssetManager>.Instance.GetBundleVersionAndId ();
		}
	}

	public void MusicBtn()
	{
		// The new state is the opposite of whether the "on" button is visible, so the buttons
		// themselves hold the toggle state between clicks.
		SetMusic(!Musics[0].gameObject.activeSelf);
	}

	void SetMusic(bool b)
	{
		Musics [0].gameObject.SetActive (b);
		Musics [1].gameObject.SetActive (!b);
		// The toggle is saved as 1 or 0. A MusicVolumeEvent is raised with 1 or 0 as its first
		// argument and 0.5 as its second.
		if (b) {
			UserStatusManager.Instance.SetMusicToggle (1L);
			CitrusEventManager.instance.Raise (new MusicVolumeEvent (1f, 0.5f));
		} else {
			UserStatusManager.Instance.SetMusicToggle (0L);
			CitrusEventManager.instance.Raise (new MusicVolumeEvent (0f, 0.5f));
		}
	}

	public void SoundBtn()
	{
		// Works like MusicBtn, but SetSound only saves the toggle and raises no event.
		SetSound (!Sounds [0].gameObject.activeSelf);
	}

	void SetSound(bool b)
	{
		Sounds [0].gameObject.SetActive (b);
		Sounds [1].gameObject.SetActive (!b);
		if (b) {
			UserStatusManager.Instance.SetSoundToggle (1L);
		} else {
			UserStatusManager.Instance.SetSoundToggle (0L);
		}
	}

	public void ChangeNotification()
	{
		// Flips the saved notification setting, makes the mark show the new value, then resets all
		// notifications through NotificationUtility.
		bool haveNotification = UserStatusManager.Instance.GetNotificationToggle ();
		if (SettingMark != null) {
			SettingMark.SetActive (!haveNotification);
		}

		if (haveNotification) {
			UserStatusManager.Instance.SetNotificationToggle(0);
		} else {
			UserStatusManager.Instance.SetNotificationToggle(1);
		}

		Singleton<NotificationUtility>.Instance.ResetAllNotification ();
	}

	public void ShowFeedbackView()
	{
		// The daily feedback count caps access. A count of 9 opens the feedback view; 10 or more
		// raises a "Feedback_limit" message instead.
		if (UserStatusManager.Instance.GetFeedbackDaily () >= 10) {
			CitrusEventManager.instance.Raise (new ShowMessageEvent ("Feedback_limit", null));
			return;
		}
		GameMenuMain.Instance.ShowFeedback ();
	}

	public override void PostClose ()
	{
		base.PostClose ();
		// The main menu's post-close coroutine runs only when this panel closes in the main menu
		// scene.
		if (UnityScene.GetCurrentScene ().CurrentSceneType == UnityScene.SceneType.GameMainMenu) {
			GameMenuMain.Instance.StartCoroutine (GameMenuMain.Instance.crProcessWindowPostClose (false));
		}

	}

	public void RetryGame()
	{
		// Acts only in the puzzle scene. It records a failure, marks the run as an early quit,
		// hides overlays, disables buttons and clears tutorial overrides, then closes and starts
		// crRetryLevel on GameMain.
		if (UnityScene.GetCurrentScene ().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain) {
			Singleton<AdsUtility>.Instance.UpdateBannerInfo ();
			Singleton<BIUtility>.Instance.LevelLifeTime ();
			UserStatusManager.Instance.SetTotalFailTime (UserStatusManager.Instance.GetTotalFailTime () + 1);
			UserStatusManager.Instance.IncreaseFailTime ();
			Singleton<BIUtility>.Instance.UpdateProfile ();

			GameMain.Instance.bEarlyQuit = true;
			CitrusEventManager.instance.Raise (new PuzzleOverlayShowEvent (false, true, true, true));
			ToggleButtonActive (false);
			GameTutorialMain.Instance.RemoveAllOveride ();
			Close ();
			GameMain.Instance.StartCoroutine (GameMain.Instance.crRetryLevel ());
		}
	}


	public void QuitGame()
	{
		if (UnityScene.GetCurrentScene ().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain) {
			// Failure and out-of-life counters are updated only for non-special levels.
			// Out-of-life is counted when the heart count is zero or below.
			if (!GameLevelManager.Instance.IsSpecialLevel) {
				Singleton<BIUtility>.Instance.LevelLifeTime ();
				UserStatusManager.Instance.IncreaseFailTime ();
				UserStatusManager.Instance.SetTotalFailTime (UserStatusManager.Instance.GetTotalFailTime () + 1);
				if (UserItemManager.Instance.GetCount ((int)NonConsumableItem.HEART) <= 0) {
					UserStatusManager.Instance.SetOutOfLifeTime (UserStatusManager.Instance.GetOutOfLifeTime () + 1);
					Singleton<BIUtility>.Instance.OutOfLife ();
				}
			}

			// FailGame is reported here with 2 as its first argument, while both level-start paths
			// report 3.
			Singleton<BIUtility>.Instance.FailGame (2, GameMain.Instance.Level.GameScore, GameMain.Instance.Level.GetStarsNum (), GameMain.Instance.nPlusFiveCount, 
			                       GameMain.Instance.nHammerUseCount, GameMain.Instance.Level.PlayerRoundCounter, GameMain.Instance.fTotalIAP, GameMain.Instance.fTotalCoinCost);
			Singleton<BIUtility>.Instance.UpdateProfile ();

			GameMain.Instance.bEarlyQuit = true;
			CitrusEventManager.instance.Raise (new PuzzleOverlayShowEvent (false, true, true, true));
			ToggleButtonActive (false);
			GameTutorialMain.Instance.RemoveAllOveride ();
			Close ();
			GameMain.Instance.StartCoroutine (GameMain.Instance.crReturnToLoading ());
			EnableButtons(false);
		}
	}

	private void EnableButtons(bool enable)
	{
		RetryGroup.GetComponentInChildren<Button> ().enabled = enable;
		QuitGroup.GetComponentInChildren<Button> ().enabled = enable;
	}

	private void TurnOnButtons()
	{
		EnableButtons (true);
	}

	public void OnStartLevel()
	{
		// Special levels need a ticket and open the restore-ticket view on failure. Other levels
		// need lives and open the restore-life view with TurnOnButtons as its callback. In the
		// non-special branch, the retry and quit buttons are disabled whether or not the start
		// succeeded.
		if (GameLevelManager.Instance.IsSpecialLevel) {
			if (!TryStartSpecialLevel ()) {
				bPendingStart = true;
				GameMain.Instance.ShowRestoreTicketView ();
			}
		}else {
			if (!TryStartLevel ()) {
				bPendingStart = true;
				GameMain.Instance.ShowRestoreLifeView (new Callback (this.TurnOnButtons));
			}
			EnableButtons (false);
		}
	}

	private bool TryStartLevel()
	{
		// A non-special level can start with unlimited stamina or when the heart count reaches
		// this cost. For example, cost 1 with 1 heart starts and cost 1 with 0 hearts does not.
		int lifeCost = GameValueManager.Instance.GetValue (34).Value;
		bool bStartLevel = false;
		if (GameLevelManager.Instance.IsSpecialLevel) {
			bStartLevel = UserStatusManager.Instance.GetSunflowerTicket()>0;
		} else {
			bStartLevel = UserStatusManager.Instance.HaveUnlimitedStamina() || UserItemManager.Instance.GetCount ((int)NonConsumableItem.HEART) >= lifeCost;
		}
		if (bStartLevel) {
			// The start goes through RetryGame, which does nothing outside the puzzle scene. Start
			// and fail are then both reported with 3.
			RetryGame ();
			Singleton<BIUtility>.Instance.StartGame (3);
			Singleton<BIUtility>.Instance.FailGame (3, GameMain.Instance.Level.GameScore, GameMain.Instance.Level.GetStarsNum (), GameMain.Instance.nPlusFiveCount, 
			                                        GameMain.Instance.nHammerUseCount, GameMain.Instance.Level.PlayerRoundCounter, GameMain.Instance.fTotalIAP, 
			                                        GameMain.Instance.fTotalCoinCost);
		}
		return bStartLevel;
	}

	private bool TryStartSpecialLevel()
	{
		// Any positive ticket count allows the start. The view then closes and the level loads
		// through UILoadLevelManager behind the global mask.
		bool bStartLevel = UserStatusManager.Instance.GetSunflowerTicket () > 0;
		if (bStartLevel) {
			CitrusEventManager.instance.Raise (new PuzzleOverlayShowEvent (false, true, true, true));
			Singleton<BIUtility>.Instance.StartGame (3);
			Singleton<BIUtility>.Instance.FailGame (3, GameMain.Instance.Level.GameScore, GameMain.Instance.Level.GetStarsNum (), GameMain.Instance.nPlusFiveCount, 
			                                        GameMain.Instance.nHammerUseCount, GameMain.Instance.Level.PlayerRoundCounter, GameMain.Instance.fTotalIAP, 
			                                        GameMain.Instance.fTotalCoinCost);
			
			GameMain.Instance.ShowGlobalMask (true);
			Close ();
			UILoadLevelManager.LoadLevle (GameMain.Instance.FaderLayer, true);
		}
		return bStartLevel;
	}

	private void OnRestoreLifePostCloseEvent(RestoreLifePostCloseEvent e)
	{
		// The flag is cleared whether or not a retry was pending. Each failed start therefore gets
		// at most one retry, and that retry's result is not checked.
		if (bPendingStart) {
			TryStartLevel ();
		}
		bPendingStart = false;
	}

	private void OnRestoreTicketPostCloseEvent(RestoreTicketPostCloseEvent e)
	{
		if (bPendingStart) {
			TryStartSpecialLevel ();
		}
		bPendingStart = false;
	}

	public void OnContactUs()
	{
		CitrusEventManager.instance.Raise (new ShowFeedbackEvent ());
	}

	public void OnClickTheme()
	{
		// The theme view opens only from the starting scene.
		if (UnityScene.GetCurrentScene ().CurrentSceneType == UnityScene.SceneType.GameStarting) {
			GameInitLoading.Instance.ShowThemeView ();
		}
	}

	public void OnFreeCoin()
	{
		// When no rewarded ad is ready, a connection message is shown and the layout is refreshed,
		// which can hide the free-coin group.
		if (!Singleton<AdsUtility>.Instance.HaveRewarded()) {
			CitrusEventManager.instance.Raise (new ShowMessageEvent ("Internet_Unconnect_Des", null));
			UpdateUI();
			return;
		}
		// The ad coin view count and timestamp are saved before the ad is shown. Buttons are
		// disabled and then re-enabled by a 2-second timer.
		UserStatusManager.Instance.SetAdCoinShopTime (UserStatusManager.Instance.GetAdCoinShopTime () + 1);
		UserStatusManager.Instance.SetAdCoinShopTick (DateTime.Now.Ticks);
		Singleton<AdsUtility>.Instance.ShowRewarded (AdsUtility.AdLocation.CoinShop);
		Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.defaultButtonSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
		ToggleButtonActive(false);
		UpdateUI ();
		UnityTimer.Start (this, 2f, delegate {
			ToggleButtonActive(true);
		});
	}
}
