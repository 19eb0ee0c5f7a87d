/*
 * The starter-pack button: tapping it opens the sell view, and it shows a countdown to three days
 * after registration. It hides itself when the pack is bought or the time runs out, and the
 * countdown refreshes once a second.
 */
using UnityEngine;
using System.Collections;
using DG;
using UnityEngine.UI;
using CitrusFramework;

public class UISellEventButton : MonoBehaviour {

	[SerializeField]
	private UISellEventView SellEventView;
	[SerializeField]
	private Text CountDown;


	// Use this for initialization
	void Start () {
		GetComponent<Button>().onClick.AddListener(SellEventView.Open);
		StartCoroutine(UpdateUI());
	}

	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<PurchaseStartPackEvent>( OnPurchaseStartPackEvent );
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<PurchaseStartPackEvent>( OnPurchaseStartPackEvent  );
	}

	void OnPurchaseStartPackEvent( PurchaseStartPackEvent e )
	{
		gameObject.SetActive(false);
		// Status 1 marks the pack as bought, so UpdateUI hides the button straight away on later
		// loads.
		UserStatusManager.Instance.SetStarterPackStatus(1);
	}

	IEnumerator UpdateUI()
	{
		if(UserStatusManager.Instance.GetStarterPackStatus() == 1)
        {
            gameObject.SetActive(false);
            yield break;
        }

        // The registration date is stored as DateTime ticks.
        System.DateTime timeIn = new System.DateTime(UserStatusManager.Instance.GetRegisterDate());
        System.DateTime timeOut = timeIn.AddDays(3);
        // For example, registering 1 day and 2 hours ago leaves 1 day 22 hours, shown as "1D 22H".
        long delta = timeOut.Ticks - System.DateTime.Now.Ticks;
        if (delta < 0)
        {
            gameObject.SetActive(false);
            yield break;
        }

        System.TimeSpan span = new System.TimeSpan((long)delta);
		CountDown.text = span.Days + "D " + span.Hours + "H\nRemaining";
		
		yield return new WaitForSeconds(1.0f);
		// The next refresh runs in a new coroutine after this one ends, so only one runs at a
		// time.
		StartCoroutine(UpdateUI());
	}
}
