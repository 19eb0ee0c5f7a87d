/*
 * Declares three ticket events and a popup that sells one sunflower ticket for a fixed number of
 * coins. If the coins can't be removed, the popup sets a diamond status and opens the diamond
 * view. While it is enabled, it retries the purchase whenever that view closes. PostClose raises
 * RestoreTicketPostCloseEvent unless ManualClose started the close.
 */
using UnityEngine;
using DG;
using UnityEngine.UI;
using CitrusFramework;

public class AdRestoreTicketFinishEvent : CitrusGameEvent
{
	public AdRestoreTicketFinishEvent () : base() {}
}

public class RestoreTicketPostCloseEvent : CitrusGameEvent
{
	public RestoreTicketPostCloseEvent () : base() {}
}

public class AdRestoreTicketEarlyFinishEvent : CitrusGameEvent
{
	public AdRestoreTicketEarlyFinishEvent () : base() {}
}
public class UIRestoreTicketView : UIMoveAnimationView
{
	bool bManualClose = false;
	/// <summary>
	/// Fixed coin cost of one ticket.
	/// </summary>
	private int RestorePrice =25;

	void Start  () 
	{

	}
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable()
	{
		bManualClose = false;

		// Subscribed only while enabled, so the diamond view retries only the purchase this popup
		// started.
		CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>( OnDiamondViewPostCloseEvent );
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<DiamondViewPostCloseEvent>( OnDiamondViewPostCloseEvent );
	}

	public void Setup()
	{
	
	}

	void OnAdRestoreTicketFinishEvent( AdRestoreTicketFinishEvent e )
	{
		Close();
	}

	void OnAdRestoreTicketEarlyFinishEvent( AdRestoreTicketEarlyFinishEvent e )
	{
		Setup();
	}

	//---------------------------ad--------------

	public void ManualClose()
	{
		bManualClose = true;
		
		Close();
	}

	override public void PostClose()
	{
		base.PostClose();

		// bManualClose is cleared on each enable and set by ManualClose, so a player's dismissal
		// raises no post-close event.
		if( !bManualClose )
		{
			CitrusEventManager.instance.Raise( new RestoreTicketPostCloseEvent() );
		}
	}

	public void PurchaseTicket()
	{
		PurchaseTicketWithConfirmation();
	}

	void PurchaseTicketWithConfirmation()
	{
		bool remove = TryToPurchase();
		
		//diamond not enough -> popup diamond view
		if( !remove )
		{
			// The status tells the diamond view that this opening came from a ticket purchase.
			UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.sunflower_buy_times;
			CitrusEventManager.instance.Raise( new ShowDiamondEvent( false ) );
		}
	}

	bool TryToPurchase()
	{
		int ticketIdx = UserStatusManager.Instance.GetChristmasTicket();

		// If removal fails, no ticket is added and nothing is uploaded.
		bool remove = UserItemManager.Instance.TryRemoveItem( (int)ConsumableItem.COIN, RestorePrice );
		if( remove ) 
		{
            UserStatusManager.Instance.TryAddSunflowerTicket(1);
            Singleton<BIUtility>.Instance.PurchaseSunflowerTicket();
			Singleton<GameSoundManager>.Instance.Play( Singleton<GameSoundManager>.Instance.fillLifeSound );
			CitrusEventManager.instance.Raise( new ResourceUpdateEvent() );
			Close();
			
			Singleton<NetworkHost>.Instance.UploadAllUserData();
		}
		
		return remove;
	}

	void OnDiamondViewPostCloseEvent( DiamondViewPostCloseEvent e )
	{
		// A retry that still fails just returns false; it opens no second diamond view.
		TryToPurchase();
	}
}
