/*
 * A starter-pack offer panel. Start shows the store's localized price, or a fixed fallback when
 * the store has no such product. Buy sends the payment request, and when a PurchaseStartPackEvent
 * arrives the panel locks its buttons, shows a message, waits for it, shows skin collection 3,
 * waits again and then closes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CitrusFramework;

public class PurchaseStartPackEvent : CitrusGameEvent
{
	public PurchaseStartPackEvent() : base() { }
}

public class UISellEventView : MonoBehaviour {
	[SerializeField]
	private Button CloseBtn;
	[SerializeField]
	private Button BuyBtn;
    [SerializeField]
    private Text Price;

    private const string productId = "com.fenberio.valtefen.diamond21";

	private const float price = 2.99f;

	// Use this for initialization
	void Start () {
		CloseBtn.onClick.AddListener (Close);
		BuyBtn.onClick.AddListener (Buy);
		CloseBtn.enabled = true;
		BuyBtn.enabled = true;

		Product product   = Singleton<NetworkHost>.Instance.iapController.GetProductById(productId);
		// With no product from the store, the constant price is shown, as "$2.99".
		if(product != null)
			Price.text = GameUtility.ShortenPriceString(product.metadata.localizedPriceString);
		else
			Price.text = "$" + price;
    }
    
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<PurchaseStartPackEvent>( OnPurchaseStartPackEvent );
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<PurchaseStartPackEvent>( OnPurchaseStartPackEvent );
	}

	public void Open()
	{
		gameObject.SetActive (true);
		// Open adds 1 to the overlay count and Close takes 1 away, so the two calls must stay
		// paired.
		CitrusEventManager.instance.Raise (new OverlayUpdateEvent (1));
	}

	public void Close()
	{
		// This triggers the "out" animation; it does not deactivate the object here.
		GetComponent<Animator>().SetTrigger("out");
		CitrusEventManager.instance.Raise (new OverlayUpdateEvent (-1));
	}


	public void Buy()
	{
		// The same constant price and product id are passed as shown on the label, with the
		// diamond item type.
		Singleton<NetworkHost>.Instance.iapController.ProcessPayment(price, productId, (int)ConsumableItem.DIAMOND);
	}

	void OnPurchaseStartPackEvent( PurchaseStartPackEvent e )
	{
		StartCoroutine(CompletePurchase());
	}

	IEnumerator CompletePurchase()
	{
		// The buttons are disabled first so the panel can't be closed or paid for again during the
		// sequence.
		CloseBtn.enabled = false;
		BuyBtn.enabled = false;

		CitrusEventManager.instance.Raise( new ShowMessageEvent( "StarterPack_Done" ) );

		// The loop polls each frame until the common popups have no message showing.
		while( UnityScene.GetCurrentSceneWithCommonPopups().HaveMessage() )
		{
			yield return null;
		}

		GameMenuMain.Instance.ShowSkinCollection(3);

		while( GameMenuMain.Instance.HaveSkinCollection() )
		{
			yield return null;
		}

		Close();
	}
}
