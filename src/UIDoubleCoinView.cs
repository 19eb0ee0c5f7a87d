/*
 * Popup that shows the days left in the double-coin event and raises ShowDiamondEvent on request.
 * It closes itself when the diamond view reports its own close.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIDoubleCoinView : UIMoveAnimationView
{
	public Text timeLeft;

	void Start()
	{
		timeLeft.text = GameLevelManager.Instance.EventLeftDays.ToString() + " Days Left";
	}

	void Update()
	{

	}
	
	void OnEnable()
	{
		// Subscribed only while enabled, so a disabled view ignores that close.
		CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);
	}
	
	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);
	}
	
	public void ShowDetail()
	{
		CitrusEventManager.instance.Raise(new ShowDiamondEvent(false));
	}

	void OnDiamondViewPostCloseEvent(DiamondViewPostCloseEvent e)
	{
		Close();
	}
}
