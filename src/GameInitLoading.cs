/*
 * Runs the game's start screen, from first launch through asset loading, startup popups and the
 * start of a level. On the first visit in a process it creates the prefabs, shows download
 * progress, then waits in order for assets, game data, network, pools and FB init. Every visit
 * then runs `crProcessPopups`: pending purchase checks, sync, return gifts, daily bonus, weekly
 * card and sale offers, FB connect and link rewards, each waiting for its view to close before the
 * next. It ends by showing the start buttons. Popup views are created lazily, and event handlers
 * registered in `OnEnable` route requests to them, while `bDealingIAPs` and `popupLayerCount`
 * carry state between the coroutines and the event handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System;
using CitrusFramework;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// Only one instance is expected in the scene: `Instance` finds it by type, and most popups are
/// parented under `root`.
/// </summary>
public class GameInitLoading : UnitySceneWithCommonPopups
{
	[SerializeField] private GameObject LoadingAnim;
	[SerializeField] private GameObject LoadingInfo;
	[SerializeField] private Button JumpToNextScene1;
	[SerializeField] private Button JumpToNextScene2;
	private Button JumpToNextScene;
	[SerializeField] private Button SpecialLevelButton;
	[SerializeField] private GameObject SpecialLevelBanner;
	[SerializeField] private GameObject Content;
	[SerializeField] private GameObject LoadingBar;
	[SerializeField] private Image Bar;
	[SerializeField] private Text LoadingTxt;
	[SerializeField] private Text WelcomeText;
	[SerializeField] private Text SpecialEventText;
	[SerializeField] private GameObject SpecialFinger;

	/// <summary>
	/// Copied from the static `UserStatusManager.bFirstTimeInLoading` in `Awake`, which then clears
	/// the static, so it is true only on the first load of this scene in the process. It gates
	/// prefab creation, the loading bar, downloading and the heavy init in `UpdateUI`.
	/// </summary>
	private bool isFirstTime = true;
	/// <summary>
	/// Net count of open input blocks, raised by one for each block event and lowered by one for
	/// each unblock, clamped at zero. Zero shows the like button and makes `HaveNoPopups` return
	/// true.
	/// </summary>
	int popupLayerCount = 0;
	/// <summary>
	/// Seconds counter for the loading-text dots; `Update` adds the frame time and resets it to
	/// zero once it passes 1.5.
	/// </summary>
	private float mLoadingTxtBarCounter;

	public UILoadingTheme loadingTheme;
	private static GameInitLoading mSelf;
	public static GameInitLoading Instance{
		// `mSelf` is only ever set here, so a destroyed instance compares equal to null and
		// triggers a fresh search; the result is null when no such object exists.
		get{
			if (mSelf == null)
				mSelf = GameObject.FindObjectOfType<GameInitLoading> ();
			return mSelf;
		}
	}
	public Transform root;
	public Transform matchWidthRoot;
	public List<GameObject> prefabs;

	/// <summary>
	/// Set when a start attempt fails for lack of lives; `OnRestoreLifePostCloseEvent` uses it to
	/// retry the start exactly once.
	/// </summary>
	private bool bPendingStart = false;

	[HideInInspector]
	public bool bDealingIAPs = false;

	[HideInInspector]
	public bool bRefuseRestoreByAd = false;

	#region UIs
	GameObject _settingView;
	GameObject _diamondView;
	GameObject _commonPopupView;
	GameObject _restoreLifeView;
	GameObject _finishAllLevelView;
	GameObject _versionView;
	GameObject _blockInputView;
	GameObject _feedbackView;
	GameObject _syncView;
	GameObject _themeView;
	GameObject _confirmationView;
	GameObject _welcomebackView;
	GameObject _newThemeView;
	GameObject _themePurchaseView;
	GameObject _themeGainView;
	GameObject _unlimitedView;
	GameObject _sunflowerEnterView;
	GameObject _restoreTicketView;
	GameObject _weeklyCardSaleView;
	GameObject _cardRewardView;
	GameObject _cardRenewView;
	GameObject _doubleCoinView;
	GameObject _fbConnectView;
	GameObject _rewardView;

	/// <summary>
	/// Views loaded from asset paths are created once and reused. They are reloaded only after the
	/// object is destroyed, and each is parented under `root`. Note that any read of one of these
	/// properties, including an `activeSelf` check, loads the view if it does not exist yet.
	/// </summary>
	private GameObject SettingView {
		get {
			if (_settingView == null) {
				GameObject obj = GameAssetManager.LoadGameObject("UI/Menu/SettingView", false);
				_settingView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _settingView;
		}
	}
	private GameObject DiamondView {
		get {
			// Pool-spawned views are spawned again whenever the cached object is null or the pool
			// reports it inactive. As a result, a closed pooled popup gets a new spawn on its next
			// request instead of reusing the old reference.
			if (_diamondView == null || !PoolBoss.IsActive(_diamondView)) {
				GameObject obj = PoolManager.Spawn ("DiamondView", Vector3.zero, Quaternion.identity).gameObject;
				_diamondView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _diamondView;
		}
	}
	private GameObject CommonPopupView {
		get {
			if (_commonPopupView == null || !PoolBoss.IsActive(_commonPopupView)) {
				GameObject obj = PoolManager.Spawn ("CommonPopUpView", Vector3.zero, Quaternion.identity).gameObject;
				_commonPopupView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _commonPopupView;
		}
	}
	private GameObject RestoreLifeView {
		get {
			if (_restoreLifeView == null || !PoolBoss.IsActive(_restoreLifeView)) {
				GameObject obj = PoolManager.Spawn ("RestoreLifeView", Vector3.zero, Quaternion.identity).gameObject;
				_restoreLifeView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _restoreLifeView;
		}
	}
	private GameObject FinishAllLevelView {
		get {
			if (_finishAllLevelView == null) {
				GameObject obj = GameAssetManager.LoadGameObject("UI/Menu/FinishAllLevelView", false);
				_finishAllLevelView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _finishAllLevelView;
		}
	}
	private GameObject VersionView {
		get {
			if (_versionView == null) {
				GameObject obj = GameAssetManager.LoadGameObject("UI/Menu/VersionView", false);
				_versionView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _versionView;
		}
	}
	private GameObject BlockInputView {
		get {
			if (_blockInputView == null) {
				GameObject obj = GameAssetManager.LoadGameObject("UI/Menu/BlockInputShield", false);
				_blockInputView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _blockInputView;
		}
	}
	private GameObject FeedbackView {
		get {
			if (_feedbackView == null) {
				GameObject obj = GameAssetManager.LoadGameObject("UI/Menu/FeedbackView", false);
				_feedbackView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _feedbackView;
		}
	}
	private GameObject SyncView {
		get {
			if (_syncView == null) {
				GameObject obj = GameAssetManager.LoadGameObject("UI/Menu/SyncView", false);
				_syncView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _syncView;
		}
	}
	private GameObject ThemeView {
		get {
			if (_themeView == null || !PoolBoss.IsActive(_themeView)) {
				GameObject obj = PoolManager.Spawn ("ThemeView", Vector3.zero, Quaternion.identity).gameObject;
				_themeView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _themeView;
		}
	}
	private GameObject ConfirmationView {
		get {
			if (_confirmationView == null || !PoolBoss.IsActive(_confirmationView)) {
				GameObject obj = PoolManager.Spawn ("ConfirmationView", Vector3.zero, Quaternion.identity).gameObject;
				_confirmationView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _confirmationView;
		}
	}
	private GameObject WelcomebackView {
		get {
			if (_welcomebackView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/WelcomebackView", false);
				_welcomebackView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _welcomebackView;
			
		}
	}
	private GameObject NewThemeView {
		get {
			if (_newThemeView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/NewThemeView", false);
				_newThemeView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _newThemeView;
			
		}
	}
	private GameObject ThemePurchaseView {
		get {
			if (_themePurchaseView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/ThemePurchaseView", false);
				_themePurchaseView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
				// Deactivated right after loading so that `activeSelf` wait loops that touch this
				// view before anything shows it read false, whatever active state the loaded
				// object had. The unlimited and weekly card sale views do the same.
				obj.SetActive (false);
			}
			return _themePurchaseView;
			
		}
	}
	private GameObject ThemeGainView {
		get {
			if (_themeGainView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/ThemeGainView", false);
				_themeGainView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
				obj.SetActive (false);
			}
			return _themeGainView;
			
		}
	}
	private GameObject UnlimitedView {
		get {
			if (_unlimitedView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/UnlimitedView", false);
				_unlimitedView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
				obj.SetActive (false);
			}
			return _unlimitedView;
		}
	}
	private GameObject SunFlowerEnterView {
		get {
			if (_sunflowerEnterView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/SunflowerEnterView", false);
				_sunflowerEnterView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _sunflowerEnterView;
		}
	}
	private GameObject RestoreTicketView {
		get {
			if (_restoreTicketView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/RestoreTicketView", false);
				_restoreTicketView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _restoreTicketView;
		}
	}
	private GameObject WeeklyCardSaleView {
		get {
			if (_weeklyCardSaleView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/WeeklyCardSaleView", false);
				_weeklyCardSaleView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
				_weeklyCardSaleView.SetActive (false);
			}
			return _weeklyCardSaleView;
		}
	}
	private GameObject CardRewardView {
		get {
			if (_cardRewardView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/CardRewardView", false);
				_cardRewardView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _cardRewardView;
		}
	}
	private GameObject CardRenewView {
		get {
			if (_cardRenewView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/CardRenewView", false);
				_cardRenewView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _cardRenewView;
		}
	}
	private GameObject DoubleCoinView {
		get {
			if (_doubleCoinView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/DoubleCoinView", false);
				_doubleCoinView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _doubleCoinView;
		}
	}
	private GameObject FBConnectView {
		get {
			if (_fbConnectView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/FBConnectView", false);
				_fbConnectView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _fbConnectView;
		}
	}
	private GameObject RewardView {
		get {
			if (_rewardView == null) {
				GameObject obj = GameAssetManager.LoadGameObject ("UI/Menu/RewardView", false);
				_rewardView = obj;
				TransformUtility.SetParent (obj.transform, root, false);
			}
			return _rewardView;
		}
	}
	#endregion

	protected override void Awake ()
	{

		// The shared flag is read and cleared together, so any later visit to this scene in the
		// same process takes the short path.
		isFirstTime = UserStatusManager.bFirstTimeInLoading;
		UserStatusManager.bFirstTimeInLoading = false;
		if (isFirstTime) {
			// Runs only on the first visit, so these prefabs are instantiated once per process,
			// not once per scene load.
			for (int i = 0; i < prefabs.Count; ++i) {
				Instantiate (prefabs [i]);
			}
		}
		base.Awake ();

		// This handles tall screens only. For example, 2340x1080 gives about 2.17, so `Content`
		// gets 100 units less height and moves 50 down. With a centred pivot, that lowers the top
		// edge by 100 and leaves the bottom where it was. 1920x1080 gives about 1.78 and is left
		// unchanged. The x part of `sizeDelta` is overwritten with 0.
		if ((float)Screen.height / (float)Screen.width > 2.1f) {
			RectTransform rt = Content.GetComponent<RectTransform> ();
			rt.sizeDelta = new Vector2 (0, -100f);
			rt.anchoredPosition = new Vector2 (0f, -50f);
		}
		UpdateImageQuality ();
	}
	/// <summary>
	/// The loading bar and downloading start after a 2-second timer, but `UpdateUI` starts at once.
	/// On the first visit it waits on `IsDownloadEnd`; on later visits it runs straight through to
	/// the popups.
	/// </summary>
	private void Start(){
		AdsUtility.Instance.HideBanner ();
		RewardUtility.Instance.GetReward ();
		UnityTimer.Start (this, 2f, () => {
			if (isFirstTime) {
				LoadingBar.SetActive (true);
				LoadingTxt.gameObject.SetActive (true);
				WelcomeText.gameObject.SetActive (false);

				BIUtility.Instance.StartLoading ();
				GameAssetManager.Instance.StartDownloading ();
			}
		});
		StartCoroutine (UpdateUI ());
	}
	/// <summary>
	/// Each `AddListener` here has a matching `RemoveListener` in `OnDisable`. Add any new event to
	/// both, so no handler stays registered after this object is disabled.
	/// </summary>
	private void OnEnable(){
		CitrusEventManager.instance.AddListener<FacebookLogInEvent>(OnFacebookLogInEvent);
		CitrusEventManager.instance.AddListener<FacebookLogOutEvent>(OnFacebookLogOutEvent);
		CitrusEventManager.instance.AddListener<ShowRewardEvent>(OnShowRewardEvent);
		CitrusEventManager.instance.AddListener<BlockUserInput>(OnBlockUserInput);
		CitrusEventManager.instance.AddListener<ShowDiamondEvent>(OnShowDiamondEvent);
		CitrusEventManager.instance.AddListener<RestoreLifePostCloseEvent>(OnRestoreLifePostCloseEvent);
		CitrusEventManager.instance.AddListener<ShowMessageEvent>(OnShowMessageEvent);
		CitrusEventManager.instance.AddListener<ShowFeedbackEvent>(OnShowFeedbackEvent);
		CitrusEventManager.instance.AddListener<DiamondPurchaseSucceedEvent>(OnDiamondPurchaseSucceedEvent);
		CitrusEventManager.instance.AddListener<ShowConfirmationEvent>(OnShowConfirmationEvent);
		CitrusEventManager.instance.AddListener<UpdateLevelEvent>(OnUpdateLevelEvent);
		CitrusEventManager.instance.AddListener<ThemeUpdateEvent>(OnThemeUpdateEvent);
		CitrusEventManager.instance.AddListener<ShowThemeGainEvent>(OnShowThemeGainEvent);
		CitrusEventManager.instance.AddListener<ThemePurchaseFinishEvent>(OnThemePurchaseFinishEvent);
		CitrusEventManager.instance.AddListener<ShowWeeklyCardSaleEvent>(OnShowWeeklyCardSaleEvent);
		CitrusEventManager.instance.AddListener<ShowCardRewardEvent>(OnShowCardRewardEvent);
		CitrusEventManager.instance.AddListener<CardRewardPostCloseEvent>(OnCardRewardPostCloseEvent);
		CitrusEventManager.instance.AddListener<UpdatePopupLayerCount>(OnUpdatePopupLayerCount);
		CitrusEventManager.instance.AddListener<ShowRewardViewEvent>(OnShowRewardViewEvent);
        CitrusEventManager.instance.AddListener<ShowUnlimitedViewEvent>(OnShowUnlimitedViewEvent);
        CitrusEventManager.instance.AddListener<CloseUnlimitedViewEvent>(OnCloseUnlimitedViewEvent);
		CitrusEventManager.instance.AddListener<UpdateTicketEvent>(OnUpdateTicketEvent);
	}
	private void OnDisable(){
		CitrusEventManager.instance.RemoveListener<FacebookLogInEvent>(OnFacebookLogInEvent);
		CitrusEventManager.instance.RemoveListener<FacebookLogOutEvent>(OnFacebookLogOutEvent);
		CitrusEventManager.instance.RemoveListener<ShowRewardEvent>(OnShowRewardEvent);
		CitrusEventManager.instance.RemoveListener<BlockUserInput>(OnBlockUserInput);
		CitrusEventManager.instance.RemoveListener<ShowDiamondEvent>(OnShowDiamondEvent);
		CitrusEventManager.instance.RemoveListener<RestoreLifePostCloseEvent>(OnRestoreLifePostCloseEvent);
		CitrusEventManager.instance.RemoveListener<ShowMessageEvent>(OnShowMessageEvent);
		CitrusEventManager.instance.RemoveListener<ShowFeedbackEvent>(OnShowFeedbackEvent);
		CitrusEventManager.instance.RemoveListener<DiamondPurchaseSucceedEvent>(OnDiamondPurchaseSucceedEvent);
		CitrusEventManager.instance.RemoveListener<ShowConfirmationEvent>(OnShowConfirmationEvent);
		CitrusEventManager.instance.RemoveListener<UpdateLevelEvent>(OnUpdateLevelEvent);
		CitrusEventManager.instance.RemoveListener<ThemeUpdateEvent>(OnThemeUpdateEvent);
		CitrusEventManager.instance.RemoveListener<ShowThemeGainEvent>(OnShowThemeGainEvent);
		CitrusEventManager.instance.RemoveListener<ThemePurchaseFinishEvent>(OnThemePurchaseFinishEvent);
		CitrusEventManager.instance.RemoveListener<ShowWeeklyCardSaleEvent>(OnShowWeeklyCardSaleEvent);
		CitrusEventManager.instance.RemoveListener<ShowCardRewardEvent>(OnShowCardRewardEvent);
		CitrusEventManager.instance.RemoveListener<CardRewardPostCloseEvent>(OnCardRewardPostCloseEvent);
		CitrusEventManager.instance.RemoveListener<UpdatePopupLayerCount>(OnUpdatePopupLayerCount);
		CitrusEventManager.instance.RemoveListener<ShowRewardViewEvent>(OnShowRewardViewEvent);
        CitrusEventManager.instance.RemoveListener<ShowUnlimitedViewEvent>(OnShowUnlimitedViewEvent);
        CitrusEventManager.instance.RemoveListener<CloseUnlimitedViewEvent>(OnCloseUnlimitedViewEvent);
		CitrusEventManager.instance.RemoveListener<UpdateTicketEvent>(OnUpdateTicketEvent);
	}
	private void UpdateImageQuality()
	{
		bool isLowMemory = false;
        // Unity reports this in megabytes. Below 300 sets `GameUtility.isLowMemory`: 256 gives
        // true, 2048 gives false.
        int memory = SystemInfo.systemMemorySize;
 		GameDebug.Log("ANDROID MEMORY SIZE: " + memory);
		isLowMemory = (memory < 300) ? true : false;

		GameUtility.isLowMemory = isLowMemory;
	}
	private void Update(){
		// Active only on the first visit and while the bar is visible. Once the text reads "Done!"
		// this block is skipped, so the bar keeps its last rate until `UpdateUI` sets it to 1.
		if (isFirstTime) {
			if (this.LoadingBar.activeSelf) {
				if(this.LoadingTxt.text != "Done!"){
					// Update bar first
					this.Bar.fillAmount = GameAssetManager.Instance.GetBundleLoadingRate ();

					// Update text
					string sState = string.Empty;
					GameAssetManager.BundleLoadingState bls = GameAssetManager.Instance.GetBundleLoadingState ();
					switch (bls) {
					case	GameAssetManager.BundleLoadingState.None:
						sState = "Checking Update";
						break;
					case	GameAssetManager.BundleLoadingState.VersionMapLoaded:
						sState = "Updating";
						break;
					case	GameAssetManager.BundleLoadingState.BundleTableLoaded:
						sState = "Loading";
						break;
					case	GameAssetManager.BundleLoadingState.Done:
						sState = "Done!";
						break;
					}

					// The dot count cycles on the counter. At 0.3 s the text shows " .", at 0.7 s
					// " . .", and at 1.2 s " . . .". Above 1.5 the counter resets without changing
					// the text that frame. "Done!" is shown without dots.
					if(!sState.Equals("Done!"))
					{
						if(mLoadingTxtBarCounter > 1.5f){
							mLoadingTxtBarCounter = 0;
						}else if(mLoadingTxtBarCounter > 1f){
							this.LoadingTxt.text = sState + " . . .";
						}else if(mLoadingTxtBarCounter > 0.5f){
							this.LoadingTxt.text = sState + " . .";
						}else{
							this.LoadingTxt.text = sState + " .";
						}
					}else{
						this.LoadingTxt.text = sState;
					}

					mLoadingTxtBarCounter += Time.deltaTime;
				}
			}
		}
		
	}
	
	private void OnUpdatePopupLayerCount(UpdatePopupLayerCount e)
	{
		// Example: two blocks then three unblocks give 2, 1, 0, then -1 clamped to 0. The like
		// button is shown at each zero and hidden at each nonzero count.
		popupLayerCount += e.changeValue;
		if (popupLayerCount < 0) {
			popupLayerCount = 0;
		}
		if (popupLayerCount == 0) {
			CitrusEventManager.instance.Raise<ShowFaceBookLikeButtonEvent> (new ShowFaceBookLikeButtonEvent ());
		}else{
			CitrusEventManager.instance.Raise<HideFaceBookLikeButtonEvent> (new HideFaceBookLikeButtonEvent(0));
		}
	}

	private void OnShowRewardViewEvent (ShowRewardViewEvent e) {
		UIRewardView view = RewardView.GetComponent<UIRewardView> ();
		view.Setup (e.rewardList);
		view.Show ();
	}

    private void OnShowUnlimitedViewEvent(ShowUnlimitedViewEvent e)
    {
        UIUnlimitedView view = UnlimitedView.GetComponent<UIUnlimitedView>();
        view.Setup(e.hours);
        view.Show();
    }
	private void OnUpdateTicketEvent(UpdateTicketEvent e){
		UpdateTicket ();

	}
	/// <summary>
	/// Reading `RewardView` loads the view if it does not exist, so the first call creates it just
	/// to report its state.
	/// </summary>
	public override bool HaveRewardView(){
        return RewardView.activeSelf;
	}
    IEnumerator UpdateUI(){
		//Init GDE
		if (isFirstTime) {
			// Polls every frame until the asset download ends; the GDE data below is read from the
			// downloaded bundle path, so it must come after.
			while (!GameAssetManager.Instance.IsDownloadEnd ()) {
				yield return null;
			}
			GDEDataManagerEx.InitData ("assets/abbundlesource/gde_data");
			UserItemManager.Instance.ForceRefresh ();
			UserStatusManager.Instance.RefreshStatus ();
			UserStatusManager.Instance.CheckLogin ();

			GameUpdateMain updateMain = GameUpdateMain.Instance;
			yield return new WaitForSeconds (0.2f);
			//Init Network
			NetworkHost.Instance.Init ();
			yield return new WaitForSeconds (0.2f);
			// Pools are initialised one at a time with a 0.2-second pause between each, so a long
			// `Pools` list adds about 0.2 s per entry to the first load.
			foreach (GameObject pool in this.Pools) {
				PoolManager.Init (pool);
				yield return new WaitForSeconds (0.2f);
			}

			// Event, weekend and ad setup wait for the FB SDK to finish initialising; until then
			// the coroutine yields every frame.
			while (!FB.IsInitialized) {
				yield return null;
			}

			DateTime currentTime = UnbiasedTime.Instance.Now ();
			// The event flag, event days and weekend flag are computed only on the first visit and
			// keep their values on `GameLevelManager` for later visits.
			GameLevelManager.Instance.IsInEvent = GameUtility.IsInEventTime (currentTime);
			UserStatusManager.Instance.UpdateEvent (currentTime);

			GameLevelManager.Instance.EventLeftDays = GameUtility.GetEventLeftDays ();

			DateTime currentTimeNow = UnbiasedTime.Instance.Now ();
			int currentDayOfWeek = (int)currentTimeNow.DayOfWeek;
			// `DayOfWeek` numbers Sunday as 0 and Saturday as 6, so only those two days set
			// `IsInWeekEnd`.
			GameLevelManager.Instance.IsInWeekEnd = (currentDayOfWeek == (int)DayOfWeek.Sunday || currentDayOfWeek == (int)DayOfWeek.Saturday);

			AdsUtility.Instance.LoadInterstitial ();
		}

		// Runs on every visit, so the ticket count and finger hint refresh even when the first-run
		// init is skipped.
		UpdateTicket ();

		Bar.fillAmount = 1;
		if (isFirstTime) {
			
			UserStatusManager.Instance.SetLastLoginTick (UnbiasedTime.Instance.Now ().Ticks);
			BIUtility.Instance.EndLoading ();
		}

		// The popup sequence starts only after the init above has finished, because several of its
		// checks read data loaded here.
		StartCoroutine (crProcessPopups ());
	}
	private void UpdateTicket(){
		int currentTicket = UserStatusManager.Instance.GetSunflowerTicket ();
		// Negative ticket counts show as 0. `TryToShowFinger` can only turn the finger on; hiding
		// it is left to `ShowGameStart`.
		SpecialEventText.text = Mathf.Max (currentTicket, 0).ToString ();

		TryToShowFinger ();
	}
	private void ShowGameStart(){
		int clearedLevel = UserStatusManager.Instance.GetClearedLevel ();
		// A player with no cleared level gets the first button, and everyone else gets the
		// numbered one; `UpdatePlayLabel` below makes the same choice and sets which button is
		// visible.
		JumpToNextScene = clearedLevel == 0 ? JumpToNextScene1 : JumpToNextScene2;

		JumpToNextScene1.onClick.AddListener (() => {OnStartLevel();});
		JumpToNextScene2.onClick.AddListener (() => {OnStartLevel();});

		UpdatePlayLabel (clearedLevel);

		SpecialFinger.SetActive (false);
		// "Appear_2" is the Animator trigger used while an event is running; otherwise "Appear" is
		// used.
		if (GameLevelManager.Instance.IsInEvent) {
			Content.GetComponent<Animator> ().SetTrigger ("Appear_2");
		} else {
			Content.GetComponent<Animator> ().SetTrigger ("Appear");
		}

		// The finger was hidden above; after 1.5 s it is re-checked so it appears only if the
		// ticket and level conditions still hold.
		UnityTimer.Instance.StartTimer (1.5f, () => {
			TryToShowFinger();
		});

		loadingTheme.SetThemeTrigger("Appear");
		GameSoundManager.Instance.StartCoroutine (GameSoundManager.Instance.crPlayBGM (BGMClip, BGMLoopClip));

		Content.SetActive (true);
		JumpToNextScene.gameObject.SetActive (true);

		StartCoroutine (crPostPopups ());
	}
	private void TryToShowFinger(){
		int ticket = UserStatusManager.Instance.GetSunflowerTicket ();
		int currentProgress = UserStatusManager.Instance.GetSunflowerProgress ();
		int currentLevel = UserStatusManager.Instance.GetClearedLevel ();
		int minLevel = GameValueManager.Instance.GetValue (114).Value;

		// All three must hold. Example with a threshold of T: tickets 2, progress 3 and cleared
		// level T shows the finger. Progress 10 or zero tickets do not.
		if (ticket > 0 && currentProgress < 10 && currentLevel >= minLevel) {
			SpecialFinger.SetActive (true);
		}
	}
	
	IEnumerator crPostPopups(){
		// Blocks input for 2 s without showing the shield images (the second argument is false),
		// then unblocks; the two events keep `popupLayerCount` balanced.
		CitrusEventManager.instance.Raise<BlockUserInput> (new BlockUserInput (true, false));
		yield return new WaitForSeconds (2f);
		CitrusEventManager.instance.Raise<BlockUserInput> (new BlockUserInput (false, false));
		// A new-theme prompt needs all of these: the first theme timer is unset, fewer than 3
		// prompts so far, none today, and at least 16 cleared levels. The today and total counters
		// are updated as soon as it is shown.
		if (UserStatusManager.Instance.GetThemeTimerAtIndex (0) == 0 && UserStatusManager.Instance.GetThemeTriggerTotal () < 3 && UserStatusManager.Instance.GetThemeTriggerToday () == 0 && UserStatusManager.Instance.GetClearedLevel() >= 16) {
			UIVersionView view = NewThemeView.GetComponent<UIVersionView> ();
            view.Show();
			UserStatusManager.Instance.SetThemeTriggerToday (1);
			UserStatusManager.Instance.SetThemeTriggerTotal(UserStatusManager.Instance.GetThemeTriggerTotal() + 1);

			while (NewThemeView.activeSelf) {
				yield return null;
			}
		}
		//Check theme purchasable
		List<long> allTimers = UserStatusManager.Instance.GetAllThemeTimers ();
		DateTime now = UnbiasedTime.Instance.Now ();
		for (int i = 0; i < allTimers.Count; ++i) {
			long timer = allTimers [i];
			// Timers are stored as tick counts. Zero means unset and -1 means already offered, so
			// both are skipped.
			if (timer > 0) {
				// `DateTime.MinValue` is tick 0, so this rebuilds the stored moment exactly.
				DateTime dt = DateTime.MinValue.AddTicks (timer);
				// Eligible once an hour has passed since the stamp. Example: stamped at 10:00, now
				// 11:30; 11:00 is earlier than 11:30, so the offer is shown.
				if (dt.AddHours (1.0).CompareTo (now) < 0) {
					UIThemePurchaseView view = ThemePurchaseView.GetComponent<UIThemePurchaseView> ();
					GameTheme theme = NetworkHost.Instance.GameThemeArray.Find (th => th.TimerId == i);
					// The timer is set to -1 only when a matching, unowned theme is offered.
					// Otherwise it stays as it is and is checked again on the next visit.
					if (theme != null && !UserStatusManager.Instance.HaveObtainedTheme (theme.ThemeName)) {
						view.SetUp (theme);
						view.Show ();
						UserStatusManager.Instance.SetThemeTimerAtIndex (i, -1);
						// Waits for the purchase view, then for any theme gain view it may have
						// led to, before checking the next timer.
						while (ThemePurchaseView.activeSelf) {
							yield return null;
						}
						while (ThemeGainView.activeSelf) {
							yield return null;
						}
					}
				}
			}
		}
	}
	public void ResetThemeTrigger () {
		loadingTheme.SetThemeTrigger("Appear");
	}
	private void OnUpdateLevelEvent (UpdateLevelEvent e) {
		int clearedLevel = UserStatusManager.Instance.GetClearedLevel ();
		UpdatePlayLabel (clearedLevel);
	}
	private void UpdatePlayLabel(int clearedLevel){
		// The label shows the next level: 4 cleared levels shows "Level 5". The banner needs both
		// an active event and progress below 10.
		JumpToNextScene = clearedLevel == 0 ? JumpToNextScene1 : JumpToNextScene2;
		JumpToNextScene1.gameObject.SetActive (clearedLevel == 0);
		JumpToNextScene2.gameObject.SetActive (clearedLevel > 0);
		JumpToNextScene2.GetComponentInChildren<Text>(true).text = "Level " + (clearedLevel + 1).ToString();

		SpecialLevelButton.gameObject.SetActive (GameLevelManager.Instance.IsInEvent);
		SpecialLevelBanner.gameObject.SetActive (GameLevelManager.Instance.IsInEvent && UserStatusManager.Instance.GetSunflowerProgress () < 10);
	}
	/// <summary>
	/// Reads the four-element reward list for `rewardIndex`. Element 0 is added as item 1, element
	/// 1 as item 401, element 2 as item 4, and element 3 times 60 is added to unlimited. Example:
	/// {50, 2, 3, 30} gives +50, +2 and +3 of those items and `AddUnlimited(1800)`, then an
	/// unlimited view set up with 30. Items are granted before the view appears.
	/// </summary>
	IEnumerator crProcessClaimPackage(int rewardIndex, string text){
		List<int> rewards = GameArrayManager.Instance.GetWelcomeBackReward (rewardIndex);

		// The BI call takes the elements in the order 1, 0, 2, 3, not in list order.
		BIUtility.Instance.GetBackRewards (text, rewards [1], rewards [0], rewards [2], rewards [3]);
		
		UserItemManager.Instance.AddItem (1, rewards [0]);
		UserItemManager.Instance.AddItem (401, rewards [1]);
		UserItemManager.Instance.AddItem (4, rewards [2]);
		UserStatusManager.Instance.AddUnlimited ((double)(rewards [3] * 60));

		UIWelcomebackView welcomeBack = WelcomebackView.GetComponent<UIWelcomebackView> ();
		welcomeBack.Setup (rewards);
		welcomeBack.Show();
		while (WelcomebackView.activeSelf) {
			yield return null;
		}

		if (rewards[3] > 0) {
			UIUnlimitedView unlimited = UnlimitedView.GetComponent<UIUnlimitedView> ();
			unlimited.Setup (rewards[3]);
			unlimited.Show ();
			while (UnlimitedView.activeSelf) {
				yield return null;
			}
		}
		yield return new WaitForSeconds (0.5f);
	}
	IEnumerator crProcessPopups(){
		GameLevelManager.Instance.IsSpecialLevel = false;

		yield return null;

		//Check New Version
		string version = Application.version;

		//Check If You Are Back
		long lastPlayTick = UserStatusManager.Instance.GetLastPlayTick ();
		DateTime current = UnbiasedTime.Instance.Now ();
		DateTime lastPlay = DateTime.MinValue.AddTicks (lastPlayTick);

		// Overwritten before the checks below, which use the `lastPlay` value read from the
		// previous visit.
		UserStatusManager.Instance.SetLastPlayTick (current.Ticks);

		// From 20:30 onwards, a first visit on a new calendar day triggers the bonus notification.
		// For example, with the last play yesterday, 20:45 notifies and 20:15 does not. If nothing
		// was stored, `lastPlay` is year 1, so the day always differs.
		if (current.Hour >= 21
		    || (current.Hour == 20 && current.Minute >= 30)) {
			if (lastPlay.Year != current.Year || lastPlay.DayOfYear != current.DayOfYear) {
				BIUtility.Instance.NotifBonus ();
			}
		}

		//Check IAP verification
		while (UserSocialManager.Instance.SocialSave.VerityIAPDic.Count > 0) {
			IAPData data = null;
			foreach (string key in UserSocialManager.Instance.SocialSave.VerityIAPDic.Keys) {
				data = UserSocialManager.Instance.SocialSave.VerityIAPDic [key];
				break;
			}
			//Check iap waiting
			if (data.State != IAPData.IAPState.FinishPurchase && data.State != IAPData.IAPState.BeginVerify) {
				UserSocialManager.Instance.SocialSave.VerityIAPDic.Remove (data.Receipt); // This should NOT happen, but we need to delete it
				continue;
			} else if (data.tokens.Count == 0) {
				UserSocialManager.Instance.SocialSave.VerityIAPDic.Remove (data.Receipt); // no token!
				continue;
			} else if (NetworkHost.Instance.GameThemeArray.Count > 0) {
				// This IAP is not verified.
				GameDebug.Log("I am dealing with one unfinished IAP");
				// Input is blocked with the shield images visible while the receipt is verified.
				CitrusEventManager.instance.Raise<BlockUserInput> (new BlockUserInput (true, true));

				// Set before verification starts; a purchase-result handler must clear it, or the
				// wait below does not finish.
				bDealingIAPs = true;

				NetworkHost.Instance.currentReceiptID = data.Receipt;
				StartCoroutine (UserSocialManager.Instance.crVerify (data.Receipt, data.tokens, data.ItemID));

				// `crVerify` moves the entry's state on; the entry is removed only after it leaves
				// both waiting states.
				while (data.State == IAPData.IAPState.FinishPurchase || data.State == IAPData.IAPState.BeginVerify) { // wait for success ons server
					yield return null; 
				}
				UserSocialManager.Instance.SocialSave.VerityIAPDic.Remove (data.Receipt);

				while (bDealingIAPs) {
					yield return null;
				}
			} else {
				// The theme table is not loaded yet; the receipt stays saved and waits for it.
				yield return null;
			}
		}

		//Check Rate and Like
		int rate = UserStatusManager.Instance.GetRatingReward ();
		if (rate > 0) {
			// The stored reward is zeroed before it is granted, so each rating or like reward is
			// paid once.
			UserStatusManager.Instance.SetRatingReward (0); 
			UserItemManager.Instance.AddItem (1, rate);
			CitrusEventManager.instance.Raise<ResourceUpdateEvent> (new ResourceUpdateEvent ());
		}
		int like = UserStatusManager.Instance.GetFBLikeReward ();
		if (like > 0) {
			UserStatusManager.Instance.SetFBLikeReward (0); 
			UserItemManager.Instance.AddItem (1, like);
			CitrusEventManager.instance.Raise<ResourceUpdateEvent> (new ResourceUpdateEvent ());
		}
		//Check Remote Data
		if (UserStatusManager.Instance.FBIdExsits ()) {
			CitrusEventManager.instance.Raise<BlockUserInput> (new BlockUserInput (true, true));
			while (!NetworkHost.Instance.HaveFetchedData()) {
				GameDebug.Log ("I am waiting for the data");
				yield return null;
			}
			CitrusEventManager.instance.Raise<BlockUserInput> (new BlockUserInput (false, true));
		}

		if (NetworkHost.Instance.HaveRemoteData()) {
			yield return new WaitForSeconds (0.5f);
			ShowSyncView ();
			while (SyncView.activeSelf) {
				yield return null;
			}
		}
	
		// Check if: claim 7 gift
		if (lastPlayTick > 0) {
			// Return gifts count from midnight of the last play date, and only the largest tier
			// applies. With the last play on day D, a visit after the start of D+8 gives the 7
			// gift, after D+6 the 5 gift, and after D+4 the 3 gift. Earlier visits and first-ever
			// visits (no stored tick) get none.
			DateTime lastDay = new DateTime (lastPlay.Year, lastPlay.Month, lastPlay.Day);
			DateTime gift7Day = lastDay.AddDays (8);
			if (gift7Day.CompareTo (current) < 0) {
				GameDebug.Log ("You claim 7");
				UserStatusManager.Instance.SetClaimPackage7 (1);
				yield return StartCoroutine (crProcessClaimPackage (8, "gift_back_7"));
			} else {
				// Check if: claim 5 gift
				DateTime gift5Day = lastDay.AddDays (6);
				if (gift5Day.CompareTo (current) < 0) {
					GameDebug.Log ("You claim 5");
					UserStatusManager.Instance.SetClaimPackage5 (1);
					yield return StartCoroutine (crProcessClaimPackage (7, "gift_back_5"));
				} else {
					// Check if: claim 3 gift
					DateTime gift3Day = lastDay.AddDays (4);
					if (gift3Day.CompareTo (current) < 0) {
						GameDebug.Log ("You claim 3");
						UserStatusManager.Instance.SetClaimPackage3 (1);
						yield return StartCoroutine (crProcessClaimPackage (6, "gift_back_3"));
					}
				}
			}
		}

		//Daily Bonus
		long savedLoginDays = UserStatusManager.Instance.GetLastDailyBonusDays ();
		int currentLoginDays = UserStatusManager.Instance.GetAccumulateLogin ();
		// Shown whenever the accumulated login count differs from the last one that paid a bonus.
		// The new count is stored before any reward is granted, so this count is not offered again
		// even if the coroutine stops partway.
		if (currentLoginDays != savedLoginDays) {
			
			UILoginBonusView view = UIMoveAnimationView.LoadView<UILoginBonusView> ("UI/Menu/LoginBonusView", GetFaderLayer ());

			UserStatusManager.Instance.SetLastDailyBonusDays (currentLoginDays);
			// The bonus table repeats weekly: day 1 uses entry 0, day 7 uses entry 6, and day 8
			// uses entry 0 again.
			GameDataLoginBonus loginBonusData = GameLoginBonusManager.Instance.BonusDic [(currentLoginDays - 1) % 7] as GameDataLoginBonus;
			view.Init (loginBonusData.RewardIds.ToArray (), loginBonusData.RewardCounts.ToArray (), currentLoginDays);
			view.Show ();

			int hammerCount = 0;
			int coinCount = 0;
			int heartCount = 0;
			int unlimitedCount = 0;
			for (int i = 0; i < loginBonusData.RewardIds.Count; ++i) {
				int itemId = loginBonusData.RewardIds [i];
				int itemCount = loginBonusData.RewardCounts [i];
				// Id 1001 is not added as an item; its count times 60 goes to unlimited instead.
				// Example: ids {1, 1001} with counts {100, 2} add 100 of item 1 and
				// `AddUnlimited(120)`, and later show an unlimited view with 2.
				if (itemId != 1001) {
					UserItemManager.Instance.AddItem (itemId, itemCount);
				} else {
					UserStatusManager.Instance.AddUnlimited ((double)(itemCount * 60));
				}
				if (itemId == 401) {
					hammerCount += itemCount;
				} else if (itemId == 1) {
					coinCount += itemCount;
				} else if (itemId == 4) {
					heartCount += itemCount;
				} else if (itemId == 1001) {
					unlimitedCount += itemCount;
				}
			
			}
			BIUtility.Instance.GetDailyRewards (hammerCount, coinCount, currentLoginDays, heartCount, unlimitedCount);

			while (view.gameObject.activeSelf) {
				yield return null;
			}

			if (unlimitedCount > 0) {
				UIUnlimitedView unlimited = UnlimitedView.GetComponent<UIUnlimitedView> ();
				unlimited.Setup (unlimitedCount);
				unlimited.Show();
				while (UnlimitedView.activeSelf) {
					yield return null;
				}
			}
		}

		//Weekly card
		long days = GameUtility.CalculateTheDayAfterTick (UserStatusManager.Instance.GetWeeklyCardTick (), UnbiasedTime.Instance.Now ());
		// For days 1 to 7 after the card tick, the first visit with status 0 grants 25 of item 1
		// and sets the status to 1, so the card pays once until the status is reset.
		if (days >= 1 && days <= 7 && UserStatusManager.Instance.GetWeeklyCardStatus () == 0) {
			UserItemManager.Instance.AddItem (1, 25);
			UserStatusManager.Instance.SetWeeklyCardStatus (1);
			CitrusEventManager.instance.Raise<ResourceUpdateEvent> (new ResourceUpdateEvent ());
			CitrusEventManager.instance.Raise<ShowCardRewardEvent> (new ShowCardRewardEvent ((int)days));
			while (CardRewardView.activeSelf) {
				yield return null;
			}
		}

		bool bHaveSale = false;
		// After day 7, an unexpired renew flag shows the renew view once and clears the flag.
		// `bHaveSale` then rules out the per-version card offer below. The coroutine also waits
		// for any weekly card sale view to close.
		if (days >= 8 && UserStatusManager.Instance.GetCardRenewStatus () == 1) {
			bHaveSale = true;
			UserStatusManager.Instance.SetCardRenewStatus (0);
			UICardRenewView view = CardRenewView.GetComponent<UICardRenewView> ();
			view.Show ();
			while (CardRenewView.activeSelf) {
				yield return null;
			}
			yield return new WaitForSeconds (0.2f);

			while (WeeklyCardSaleView.activeSelf) {
				yield return null;
			}
		}

		//Weekend sale
		int clearedLevel = UserStatusManager.Instance.GetClearedLevel ();
		int minLevel = (GameArrayManager.Instance.ArrayDic [4] as GameDataArray).Value [0];
		// At most one of these three sale popups is shown per run because of the else-if chain.
		// The static flags limit the weekend and exclusive offers to once per process.
		if (UserStatusManager.Instance.CanPurchaseWeekEndSale () && GameLevelManager.Instance.IsInWeekEnd && clearedLevel >= minLevel && UserStatusManager.bShowWeekEndSale == false) {
			UserStatusManager.bShowWeekEndSale = true;
			CitrusEventManager.instance.Raise (new ShowWeeklyCardSaleEvent (UIWeeklyCardSaleView.ViewMode.WeekendSale));
			while (WeeklyCardSaleView.activeSelf) {
				yield return null;
			}
		}

		//failure card
		else if (UserStatusManager.Instance.FailPackageValid () && UserStatusManager.bShowExclusive == false) {
			UserStatusManager.bShowExclusive = true;
			CitrusEventManager.instance.Raise (new ShowWeeklyCardSaleEvent (UIWeeklyCardSaleView.ViewMode.Exclusive));
			while (WeeklyCardSaleView.activeSelf) {
				yield return null;
			}
		}

		// condition > 7 day, AND one sale per version
		else if (days > 7 && Application.version != UserStatusManager.Instance.GetSaleVersion() && !bHaveSale && clearedLevel >= minLevel && isFirstTime) {					
			UserStatusManager.Instance.SetSaleVersion(Application.version);
			CitrusEventManager.instance.Raise(new ShowWeeklyCardSaleEvent(UIWeeklyCardSaleView.ViewMode.WeeklyCard));
			while(WeeklyCardSaleView.activeSelf) {
				yield return null;
			}
		}

		//FB Connect
		int minFBLevel = (GameArrayManager.Instance.ArrayDic [5] as GameDataArray).Value [0];
		// The FB prompt needs: not logged in, FB reward not yet claimed, the level threshold
		// reached, and the prompt not yet seen in this process.
		if (FB.IsLoggedIn == false && UserStatusManager.Instance.GetFacebookReward () == 0  && clearedLevel >= minFBLevel && !GameLevelManager.Instance.HaveSeenFBConnect) {
			GameLevelManager.Instance.HaveSeenFBConnect = true;
			FBConnectView.GetComponent<UIFBConnectView> ().Show ();
			while (FBConnectView.activeSelf) {
				yield return null;
			}
		}

		//Check Reward
		List<RewardList> list = UserStatusManager.Instance.GetRewardList ();
		// Pending rewards are taken from the front. Each one is removed and saved only after its
		// views close and a 0.5-second pause, so a reward not yet finished stays in the list.
		while (list.Count > 0) {
			RewardList reward = list [0];

			int unlimitedTime = 0;
			int hammerCount = 0;
			int coinCount = 0;
			int lifeCount = 0;
			// Each gift is granted through `AddReward`, and the per-type sums are only for the BI
			// report and the unlimited view.
			for (int i = 0; i < reward.list.Count; ++i) {
				if (reward.list [i].type == GiftType.UnlimitedLive) {
					unlimitedTime += reward.list [i].value;
				}
				if (reward.list [i].type == GiftType.Hammers) {
					hammerCount += reward.list [i].value;
				}
				if (reward.list [i].type == GiftType.Coins) {
					coinCount += reward.list [i].value;
				}
				if (reward.list [i].type == GiftType.Lives) {
					lifeCount += reward.list [i].value;
				}
				UserItemManager.Instance.AddReward (reward.list [i]);
			}
			BIUtility.Instance.GetLinkRewards (hammerCount, coinCount, lifeCount, unlimitedTime);

			RewardView.GetComponent<UIRewardView>().Setup (reward);
			while (RewardView.activeSelf) {
				yield return null;
			}
			if (unlimitedTime > 0) {
				UIUnlimitedView unlimited = UnlimitedView.GetComponent<UIUnlimitedView> ();
				unlimited.Setup (unlimitedTime);
				unlimited.Show ();
				while (UnlimitedView.activeSelf) {
					yield return null;
				}
			}

			yield return new WaitForSeconds (0.5f);
			list.RemoveAt (0);
			UserStatusManager.Instance.SaveData ();
		}

		//Show GameStart
		ShowGameStart ();
	}
	private void OnShowConfirmationEvent(ShowConfirmationEvent e){
		ConfirmationView.GetComponent<UIConfirmation> ().SetupInformation (e.info, e.yesCallback, e.type);
		ConfirmationView.GetComponent<UIConfirmation> ().CommonPopupShow (false, null);
	}
	private void OnThemePurchaseFinishEvent(ThemePurchaseFinishEvent e){
		// Only purchases resumed by the popup sequence are handled. A duplicate clears the flag at
		// once; otherwise the flag is cleared after the theme gain view closes.
		if (!bDealingIAPs)
			return;
		if(e.bDuplicate){
			bDealingIAPs = false;
		}else{
			StartCoroutine(crProcessDelayTheme(e.themeName));
		}
	}
	IEnumerator crProcessDelayTheme(string themeName){
		CitrusEventManager.instance.Raise<ShowThemeGainEvent> (new ShowThemeGainEvent (themeName));
		while (ThemeGainView.activeSelf) {
			yield return null;
		}
		bDealingIAPs = false;
	}
	private void OnCardRewardPostCloseEvent(CardRewardPostCloseEvent e){
		bDealingIAPs = false;
	}
	private void OnCloseUnlimitedViewEvent(CloseUnlimitedViewEvent e){
		bDealingIAPs = false;
	}
	private void OnShowWeeklyCardSaleEvent(ShowWeeklyCardSaleEvent e){
		ShowWeeklyCardSaleView (e.currentMode);
	}

	private void OnShowCardRewardEvent(ShowCardRewardEvent e){
		UICardRewardView view = CardRewardView.GetComponent<UICardRewardView> ();
		view.Setup (e.Days);
		view.Show ();
	}
	private void OnDiamondPurchaseSucceedEvent(DiamondPurchaseSucceedEvent e){
		// Ignored unless the popup sequence is resuming a purchase, so the wait in
		// `crProcessPopups` ends only through this path or the other result handlers.
		if (!bDealingIAPs)
			return;
		StartCoroutine (crProcessDelayDiamonds(e.bUnlimited, e.purchasePrice));
	}
	IEnumerator crProcessDelayDiamonds(bool bWithUnlimitedLife, int price){
		// Shows `price` of item 1 in the common popup, waits for it to close, and shows the
		// unlimited notice the same way if needed; only then is the purchase flag cleared.
		CitrusEventManager.instance.Raise<ShowRewardEvent> (new ShowRewardEvent (1, price));

		while (UnityScene.GetCurrentSceneWithCommonPopups().HaveMessage()) {
			yield return null;
		}
		if (bWithUnlimitedLife) {
			CitrusEventManager.instance.Raise<ShowMessageEvent> (new ShowMessageEvent ("Unlimited_Life_Notice", null));
			while (UnityScene.GetCurrentSceneWithCommonPopups().HaveMessage()) {
				yield return null;
			}
		}
		bDealingIAPs = false;
	}
	private void OnFacebookLogInEvent(FacebookLogInEvent e){
	}
	private void OnFacebookLogOutEvent(FacebookLogOutEvent e){
	}

	public void ShowDiamondView(){
		UIDiamondView view = DiamondView.GetComponent<UIDiamondView> ();
		view.CommonPopupShow (false, null);
		BIUtility.Instance.LinkIAP ();
	}
	public void ShowThemePurchaseView(GameTheme gameTheme){
		UIThemePurchaseView view = ThemePurchaseView.GetComponent<UIThemePurchaseView> ();
		view.SetUp (gameTheme);
		view.Show ();
	}
	public void ShowSyncView(){
		UISyncView view = SyncView.GetComponent<UISyncView> ();
		view.UpdateInformation ();
		view.Show ();
	}
	public void ShowWeeklyCardSaleView(UIWeeklyCardSaleView.ViewMode mode){
		UIWeeklyCardSaleView view = WeeklyCardSaleView.GetComponent<UIWeeklyCardSaleView> ();
		view.SetupView (mode);
		view.Show ();
	}
	public bool HaveSyncView() {
		return SyncView.activeSelf;
	}
	public void PressTopDiamond() {
		// Set before the view opens, so code reading `currentDiamondStatus` while the view is
		// shown sees which button opened it.
		UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.buy_gems;
		ShowDiamondView ();
	}
	public void PressShopDiamond() {
		UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.store;
		ShowDiamondView ();
	}
	public void ShowSettingView() {
		UISettingView view = SettingView.GetComponent<UISettingView> ();
		view.Show ();
	}
	public void ShowThemeView() {
		UIThemeView view = ThemeView.GetComponent<UIThemeView> ();
		view.CommonPopupShow (false, null);
	}
	public void ShowRestoreLifeView(bool bAds) {
		UIRestoreLifeView view = RestoreLifeView.GetComponent<UIRestoreLifeView> ();
		view.CommonPopupShow (false, null);
		// The ad option is offered only when `bAds` is requested and ads have not been refused.
		// The location tag is "login_play" when `bAds` is set and "login_page" otherwise.
		view.Setup (bAds && !bRefuseRestoreByAd);
        view.SetLocation(!bAds ? "login_page" : "login_play");
	}
	private void OnShowRewardEvent(ShowRewardEvent e){
		UICommonPopup view = CommonPopupView.GetComponent<UICommonPopup> ();
		view.ShowReward (e.ItemIds, e.ItemCounts, 0);
	}
	public override bool HaveMessage() {
		// Reads the backing field, not the property, so asking whether a message is open never
		// spawns the common popup.
		return _commonPopupView != null && PoolBoss.IsActive(_commonPopupView);
	}
	private void OnBlockUserInput(BlockUserInput e){
		// Each block or unblock event moves `popupLayerCount` by one through its own event. The
		// shield itself follows only the latest event, and its children, the visible images,
		// follow `bImage`. For example, (true, false) gives an invisible shield.
		if (e.bBlockInput) {
			CitrusEventManager.instance.Raise<UpdatePopupLayerCount> (new UpdatePopupLayerCount (1));
		} else {
			CitrusEventManager.instance.Raise<UpdatePopupLayerCount> (new UpdatePopupLayerCount (-1));
		}
		BlockInputView.SetActive (e.bBlockInput);
		for (int i = 0; i < BlockInputView.transform.childCount; ++i) {
			BlockInputView.transform.GetChild (i).gameObject.SetActive (e.bImage);
		}
	}

	private void OnShowDiamondEvent(ShowDiamondEvent e){
		this.ShowDiamondView();
	}

	private void OnShowMessageEvent(ShowMessageEvent e){
		UICommonPopup view = CommonPopupView.GetComponent<UICommonPopup> ();
		view.ShowText (e.message, e.extra);
	}

	private void OnThemeUpdateEvent(ThemeUpdateEvent e)
	{
		StartCoroutine (crChangeMusic());
	}
	private void OnShowThemeGainEvent(ShowThemeGainEvent e){
		UIThemeGainView view = ThemeGainView.GetComponent<UIThemeGainView> ();
		view.SetUpWithThemeName (e.themeName);
		view.Show ();
	}
	IEnumerator crChangeMusic () {
		// Waits for the base music setup so the restart below uses the new theme's clips. Stopping
		// all coroutines on the sound manager ends any earlier BGM playback coroutine before a new
		// one starts.
		yield return StartCoroutine (SetupMusic());
		GameSoundManager.Instance.StopBGM ();
		GameSoundManager.Instance.StopAllCoroutines();
		GameSoundManager.Instance.StartCoroutine (GameSoundManager.Instance.crPlayBGM (BGMClip, BGMLoopClip));
	}
	public void OnStartLevel()
	{
		int clearedLevel = UserStatusManager.Instance.GetClearedLevel ();
		// Once every level is cleared, the finish view is shown instead of a level. Otherwise a
		// failed start remembers the request and opens the restore life view with the ad option.
		if (clearedLevel >= GameLevelManager.Instance.GetLevelCount ()) {
			// you finish all levels
			FinishAllLevelView.GetComponent<UIFinishAllLevelView> ().ShowWithCallback (null);
		} else {
			if (!TryStartLevel()) {
				bPendingStart = true;
				ShowRestoreLifeView (true);
			}
		}
	}

	private bool TryStartLevel () {
		// check lifecounts
		int livePieceCost = GameValueManager.Instance.GetValue (34).Value;
		// A level can start with unlimited stamina or with at least the configured number of
		// energy items. Nothing is deducted here.
		bool bValidations = UserStatusManager.Instance.HaveUnlimitedStamina () || (UserItemManager.Instance.GetCount (ItemType.Energy) >= livePieceCost);
		if (bValidations) {
			AdsUtility.Instance.UpdateBannerInfo();

			Content.GetComponent<Animator> ().SetTrigger ("Hide");
			loadingTheme.SetThemeTrigger("Hide");
			loadingTheme = null;
			JumpToNextScene.enabled = false;

			SpecialLevelButton.enabled = false;
			// determine the level gonna load
			int levelAfterLoading = UserStatusManager.Instance.GetClearedLevel ();
			// The level after the cleared ones is stored: 4 cleared means level 5, matching the
			// play label.
			UserStatusManager.Instance.SetLastVisitedLevel (levelAfterLoading + 1);
			UILoadLevelManager.LoadLevle (GetFaderLayer() ,true);
			CitrusEventManager.instance.Raise<HideFaceBookLikeButtonEvent> (new HideFaceBookLikeButtonEvent (0));

			GameDebug.Log ("level is " + levelAfterLoading);
			BIUtility.Instance.StartGame (0);
		}
		return bValidations;
	}

	private void OnRestoreLifePostCloseEvent(RestoreLifePostCloseEvent e){
		// Retries the start once after the restore view closes if the last attempt failed; the
		// flag is cleared whether or not the retry succeeds.
		if (bPendingStart) {
			this.TryStartLevel ();
		}
		bPendingStart = false;
	}

	private void OnShowFeedbackEvent(ShowFeedbackEvent e) {
		UIFeedback view = FeedbackView.GetComponent<UIFeedback> ();
		view.Show ();
	}
	
	public void OnStartSpecialLevel()
	{
		BIUtility.Instance.PressActivity ("sunflower");

		// Uses the same configured level threshold as `TryToShowFinger`. Below it, only the fixed
		// message is shown.
		int minLevel = GameValueManager.Instance.GetValue (114).Value;
		if (UserStatusManager.Instance.GetClearedLevel () < minLevel) {
			CitrusEventManager.instance.Raise<ShowMessageEvent> (new ShowMessageEvent ("Complete level 15 to unlock Event!", null));
			return;
		}

		UISunFlowerEnterView view = SunFlowerEnterView.GetComponent<UISunFlowerEnterView> ();
		view.Setup ();
		view.Show ();
	}

	public void ShowRestoreTicketView () {
		UIRestoreTicketView view = RestoreTicketView.GetComponent<UIRestoreTicketView> ();
		view.Setup ();
		view.Show ();
	}

	public void EnterSpecialLevel () {
		AdsUtility.Instance.UpdateBannerInfo();

		// Stops this object's coroutines, including any popup sequence still running, before the
		// scene transition. `IsSpecialLevel` is set here, and `crProcessPopups` resets it to false
		// on its next run.
		this.StopAllCoroutines ();
		Content.GetComponent<Animator> ().SetTrigger ("Hide");
		loadingTheme.SetThemeTrigger("Hide");
		loadingTheme = null;
		JumpToNextScene1.enabled = false;
		JumpToNextScene2.enabled = false;
		SpecialLevelButton.enabled = false;
		GameLevelManager.Instance.IsSpecialLevel = true;

		BIUtility.Instance.StartGame (0);
		UILoadLevelManager.LoadLevle (GetFaderLayer() ,true);
		CitrusEventManager.instance.Raise<HideFaceBookLikeButtonEvent> (new HideFaceBookLikeButtonEvent (0));
	}

	public bool HaveNoPopups(){
		// True when no input block is currently counted as open.
		return popupLayerCount <= 0;
	}
}
