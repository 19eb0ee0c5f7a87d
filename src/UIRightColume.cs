/*
 * A slide-out side column driven by its toggle tabs. Play(true) shows the shield and restarts
 * tween "1". Play(false) hides it and restarts tween "2". A RightColumnHideEvent or a tap on the
 * shield closes the column and turns off every tab.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using CitrusFramework;

public class RightColumnHideEvent : CitrusGameEvent
{
	public RightColumnHideEvent () : base () {}
}

public class UIRightColume : MonoBehaviour {

	public GameObject shield;
	DOTweenAnimation mTween;

	void Awake()
	{
		mTween = GetComponent<DOTweenAnimation>();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<RightColumnHideEvent>( OnRightColumnHideEvent );
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<RightColumnHideEvent>( OnRightColumnHideEvent );
	}

	void OnRightColumnHideEvent( RightColumnHideEvent e )
	{
		OnShieldClick();
	}

	public void Play( bool forward )
	{
		// The shield's active state marks the column as open, so repeated calls in the same
		// direction don't replay the tween.
		if (forward && !shield.activeSelf) {
			shield.SetActive (true);
			mTween.DORestartById ("1");
		}
		else if(!forward && shield.activeSelf) {
			shield.SetActive (false);
			mTween.DORestartById ("2");
		}
	}

	public void MoveOutComplete()
	{
		GameMailMain.Instance.HideAllViews();
		
		// In the main menu, the menu's post-close coroutine is run on GameMenuMain's own
		// MonoBehaviour.
		if( UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu )
			GameMenuMain.Instance.StartCoroutine( GameMenuMain.Instance.crProcessWindowPostClose( false ) );
	}

	public void OnShieldClick()
	{
		Play( false );

		UIRightColumeTab[] tabs = GetComponentsInChildren<UIRightColumeTab>();
		foreach( UIRightColumeTab t in tabs )
		{
			// Turning a toggle off fires its tab's handler, which calls Play(false) again; the
			// shield check makes that call do nothing.
			t.GetComponent<UnityEngine.UI.Toggle>().isOn = false;
		}
	}
}
