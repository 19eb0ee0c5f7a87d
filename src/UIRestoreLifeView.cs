/*
 * A popup that refills hearts to their cap, either by spending coins or, when the player
 * qualifies, by watching a rewarded ad. Awake reads the coin price and the heart cap from the game
 * values. A coin purchase goes PurchaseLife → PurchaseLifeWithConfirmation → TryToPurchase. If the
 * coins can't be removed, the diamond view opens, and the purchase is tried again when a
 * DiamondViewPostCloseEvent arrives. Setup picks the ad group or the coin group through
 * CanWatchAd. ManualClose sets bManualClose so that RestoreLifePostClose raises no event.
 */
using UnityEngine;
using DG;
using UnityEngine.UI;
using Facebook.Unity;
using CitrusFramework;

public class UIRestoreLifeView : UIMoveAnimationView
{
	public Text price;
	/// <summary>
	/// Coins charged per purchase, the same amount however many hearts are missing; it is read once
	/// in Awake.
	/// </summary>
	int singlePrice;
	/// <summary>
	/// Heart cap: a purchase tops up to it, and at or above it every action shows the
	/// "Heart_Full_Des" message instead.
	/// </summary>
	int limit;

	public GameObject adGroup;
	public GameObject normalGroup;

	/// <summary>
	/// Cleared on each enable and set by ManualClose; RestoreLifePostClose checks it.
	/// </summary>
	bool bManualClose = false;
	/// <summary>
	/// Sent to analytics with each coin refill; it stays "default" unless SetLocation is called
	/// first.
	/// </summary>
	string currentLocation = "default";

	void Awake()
	{
		singlePrice = GameValueManager.Instance.GetValue( GameValueSection.HEART_MONEY_UNIT ).Value;
		limit = GameValueManager.Instance.GetValue( GameValueSection.MAX_HEART_FOR_USER ).Value;
		// Set once in Awake, so the label shows the value read at that time.
		price.text = singlePrice.ToString();
	}

	void OnEnable()
	{
		bManualClose = false;

		// The handlers are added on every enable and removed in OnDisable, so a hidden popup
		// ignores diamond-view and ad events.
		CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>( OnDiamondViewPostCloseEvent );
		CitrusEventManager.instance.AddListener<AdRestoreLifeFinishEvent>( OnAdRestoreLifeFinishEvent );
		CitrusEventManager.instance.AddListener<AdRestoreLifeEarlyFinishEvent>( OnAdRestoreLifeEarlyFinishEvent );
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<DiamondViewPostCloseEvent>( OnDiamondViewPostCloseEvent );
		CitrusEventManager.instance.RemoveListener<AdRestoreLifeFinishEvent>( OnAdRestoreLifeFinishEvent );
		CitrusEventManager.instance.RemoveListener<AdRestoreLifeEarlyFinishEvent>( OnAdRestoreLifeEarlyFinishEvent );
	}

	public void Setup( bool bAds )
	{
		// The caller's request for the ad layout holds only if CanWatchAd also passes, and exactly
		// one of the two groups is shown.
		bAds = bAds && CanWatchAd();

		adGroup.SetActive( bAds );
		normalGroup.SetActive( !bAds );
	}

	public void SetLocation( string location )
	{
		currentLocation = location;
	}

	/// <summary>
	/// When the diamond view closes, the purchase is retried, so topping up coins there completes
	/// the refill with no second tap; lives that refilled to the cap meanwhile cost nothing.
	/// </summary>
	void OnDiamondViewPostCloseEvent( DiamondViewPostCloseEvent e )
	{
		if( UserItemManager.Instance.GetCount( (int)NonConsumableItem.HEART ) < limit )
			TryToPurchase();
	}

	void OnAdRestoreLifeFinishEvent( AdRestoreLifeFinishEvent e )
	{
		Close();
	}

	void OnAdRestoreLifeEarlyFinishEvent( AdRestoreLifeEarlyFinishEvent e )
	{
		// Setup re-runs the eligibility check, and WatchAd has already raised the watch count, so
		// the popup can fall back to the coin group here.
		Setup( true );
	}

	public void PostEnter()
	{
	}


	override public void Close()
	{
		CommonPopupClose();
	}

	override public void PostClose()
	{
		base.PostClose();
	}


	#region Actions
	public void RequestLife()
	{
		int myLife = UserItemManager.Instance.GetCount( (int)NonConsumableItem.HEART );
		if( myLife >= limit )
		{
			CitrusEventManager.instance.Raise( new ShowMessageEvent( "Heart_Full_Des" ) );
			return;
		}

		// Without a Facebook login, the login starts, tagged with the AskForStamina place; with a
		// login, the ask view is shown.
		if( !FB.IsLoggedIn )      //facebook not login ok
		{
			Singleton<NetworkHost>.Instance.LoginWithFB( FacebookLogInPlace.AskForStamina );
		}
		else
		{
			CitrusEventManager.instance.Raise( new ShowAskForStaminaEvent() );
		}
	}

	public void SendLife()
	{
	}

	public void PurchaseLife()
	{
		int life = UserItemManager.Instance.GetCount( (int)NonConsumableItem.HEART );
		if( life >= limit )
		{
			CitrusEventManager.instance.Raise( new ShowMessageEvent( "Heart_Full_Des" ) );
		}
		else
			PurchaseLifeWithConfirmation();
	}
	#endregion

	void PurchaseLifeWithConfirmation()
	{
		int life = UserItemManager.Instance.GetCount( (int)NonConsumableItem.HEART );

		if( life >= limit )
		{
			CitrusEventManager.instance.Raise( new ShowMessageEvent( "Heart_Full_Des" ) );
			return;
		}

		// On success, TryToPurchase has already closed the popup and done the refill.
		bool remove = TryToPurchase();

		//diamond not enough -> popup diamond view
		if( !remove )
		{
			// The refill_lives status is set before the diamond view opens; when that view closes,
			// OnDiamondViewPostCloseEvent retries the purchase.
			UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.refill_lives;
			CitrusEventManager.instance.Raise( new ShowDiamondEvent( false ) );
		}
	}

	bool TryToPurchase()
	{
		// The count is read before anything changes, so the top-up is limit - life. For example,
		// cap 5 with 2 hearts adds 3.
		int life = UserItemManager.Instance.GetCount( (int)NonConsumableItem.HEART );
		// Coins are removed first; if that fails, nothing else changes and false is returned.
		bool remove = UserItemManager.Instance.TryRemoveItem( (int)ConsumableItem.COIN, singlePrice );

		if( remove ) 
		{
			// The lifetime count of coin refills goes up by one for each successful purchase.
			UserStatusManager.Instance.SetTotalStaminaPurchaseTime( UserStatusManager.Instance.GetTotalStaminaPurchaseTime() + 1 );
			UserItemManager.Instance.TryToAddStamina( limit - life );
			Singleton<GameSoundManager>.Instance.Play( Singleton<GameSoundManager>.Instance.fillLifeSound );
			CitrusEventManager.instance.Raise( new ResourceUpdateEvent() );
			Singleton<BIUtility>.Instance.FillStamina( singlePrice, currentLocation );
			Close();
			CitrusEventManager.instance.Raise( new ConfirmationCloseEvent() );

			// Runs after the local coin, heart and counter changes, so the upload includes them.
			Singleton<NetworkHost>.Instance.UploadAllUserData();

			// In the main menu, the top menu is flagged to play its effect for the new hearts.
			if( UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu )
				GameMenuMain.Instance.mapHud.topMenu.bWillShowEffect = true;
		}

		return remove;
	}

	//---------------------------ad--------------

	public void ManualClose()
	{
		bManualClose = true;

		// If the popup is closed while the ad offer is shown, the refusal is recorded: on GameMain
		// in the puzzle scene, on GameInitLoading in any other scene.
		if( adGroup.activeSelf )
		{
			if( UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain )
				GameMain.Instance.bRefuseRestoreByAd = true;
			else
				GameInitLoading.Instance.bRefuseRestoreByAd = true;
		}

		Close();
	}

	public void WatchAd()
	{
		// With no rewarded ad ready, a connection message is shown and nothing is counted.
		if( Singleton<AdsUtility>.Instance.HaveRewarded() == false )
		{
			CitrusEventManager.instance.Raise( new ShowMessageEvent( "Internet_Unconnect_Des" ) );
			return;
		}

		// The count and the time are recorded before the ad is shown; CanWatchAd checks both
		// against the limit on watches and the minimum interval.
		UserStatusManager.Instance.SetAdFreeStaminaTime( UserStatusManager.Instance.GetAdFreeStaminaTime() + 1 );
		UserStatusManager.Instance.SetAdFreeStaminaTick( System.DateTime.Now.Ticks );

		Singleton<AdsUtility>.Instance.ShowRewarded( AdsUtility.AdLocation.AddStamina );
		Singleton<GameSoundManager>.Instance.Play( Singleton<GameSoundManager>.Instance.defaultButtonSound );

		// The buttons stay disabled for 2 seconds so repeated taps can't start more ads.
		ToggleButtonActive( false );
		UnityTimer.Start( this, 2.0f, ()=> ToggleButtonActive( true ) );
	}

	/// <summary>
	/// Each check in turn can return false; true comes only after all of them pass, and the
	/// analytics pre-watch call is made first.
	/// </summary>
	bool CanWatchAd()
	{
		if( !Singleton<AdsUtility>.Instance.HaveRewarded() )
			return false;

		// The ad is offered only when the player has no hearts left.
		if( UserItemManager.Instance.GetCount( (int)NonConsumableItem.HEART ) > 0 )
			return false;

		// A player with no in-app purchases gets the new-player thresholds; any other player gets
		// the paying-player set.
		bool bNewPlayer = ( UserStatusManager.Instance.GetIAPCount() == 0 );

		int maxAdContinueCount = 0, minClearedLevel = 0, minAccumulatePlayDays = 0, maxAdDailyTimes = 0, adTimeInterval = 0;

		if( bNewPlayer )
		{
			maxAdContinueCount = GameValueManager.Instance.GetValue( GameValueSection.MAX_FREE_STAMINA_VIDEO).Value;
			minClearedLevel = GameValueManager.Instance.GetValue( GameValueSection.MIN_CLEARED_LEVEL_FOR_STAMINA_VIDEO ).Value;
			minAccumulatePlayDays = GameValueManager.Instance.GetValue( GameValueSection.MIN_ACCUMULATE_PLAY_DAYS_NEW_PLAYER ).Value;
			maxAdDailyTimes = GameValueManager.Instance.GetValue( GameValueSection.MAX_FREE_STAMINE_VIDEO_FOR_FIRST_DAY ).Value;
			adTimeInterval = GameValueManager.Instance.GetValue( GameValueSection.MAX_FREE_STAMINE_VIDEO_INTERVAL_FOR_FIRST_DAY ).Value;
		}
		else
		{
			maxAdContinueCount = GameValueManager.Instance.GetValue( GameValueSection.MAX_FREE_STAMINA_VIDEO_FOR_PAYMENT ).Value;
			minClearedLevel = GameValueManager.Instance.GetValue( GameValueSection.MIN_CLEARED_LEVEL_FOR_STAMINA_VIDEO_FOR_PAYMENT ).Value;
			minAccumulatePlayDays = GameValueManager.Instance.GetValue( GameValueSection.MIN_ACCUMULATE_PLAY_DAYS_PAYMENTER ).Value;
			maxAdDailyTimes = GameValueManager.Instance.GetValue( GameValueSection.MAX_FREE_STAMINE_VIDEO_FOR_PAYMENT ).Value;
			adTimeInterval = GameValueManager.Instance.GetValue( GameValueSection.MAX_FREE_STAMINE_VIDEO_INTERVAL_FOR_PAYMENT ).Value;
		}

		if( UserStatusManager.Instance.GetIAPValue() > maxAdContinueCount )
			return false;

		if( UserStatusManager.Instance.GetClearedLevel()  < minClearedLevel )
			return false;

		if( UserStatusManager.Instance.GetAccumulateLogin() < minAccumulatePlayDays )
			return false;

		if( UserStatusManager.Instance.GetAdFreeStaminaTime() >=maxAdDailyTimes )
			return false;

		System.DateTime watchTime, minTime;
		minTime = System.DateTime.MinValue;
		// The stored value is DateTime.Now.Ticks from WatchAd, and adding it to MinValue rebuilds
		// that time. For example, a watch at 10:00 with a 30-minute interval returns false until
		// 10:30.
		watchTime = minTime.AddTicks( UserStatusManager.Instance.GetAdFreeStaminaTick() );
		watchTime = watchTime.AddMinutes(adTimeInterval);
		if( watchTime.CompareTo( System.DateTime.Now ) > 0 )
		{
			return false;
		}

		// Logged on every successful check, including the checks made by Setup when the popup is
		// laid out.
		Singleton<BIUtility>.Instance.PreWatchAd("energy_empty");

		return true;
	}

	public void RestoreLifePostClose()
	{
		// A close through ManualClose raises no RestoreLifePostCloseEvent, so listeners react to
		// other closes only.
		if( !bManualClose )
		{
			CitrusEventManager.instance.Raise( new RestoreLifePostCloseEvent() );
		}
	}
}
