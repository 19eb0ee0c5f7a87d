/*
 * Shows a "new" badge on the settings button when the stored count of seen themes is below the
 * number of themes NetworkHost holds. The badge is recomputed at Start and on each EnterThemeEvent
 * while the button is enabled.
 */
using UnityEngine;
using DG;
using UnityEngine.UI;
using CitrusFramework;

public class EnterThemeEvent : CitrusGameEvent
{
	public EnterThemeEvent() : base() { }
}

public class UISettingButton : MonoBehaviour {

	public GameObject newButton;
	// Use this for initialization
	void Start () {
		Reset();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<EnterThemeEvent>( OnEnterThemeEvent );
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<EnterThemeEvent>( OnEnterThemeEvent );
	}

	void Reset()
	{
		// For example, a stored count of 4 with 5 themes shows the badge.
		newButton.SetActive(UserStatusManager.Instance.GetLastThemeCount() < Singleton<NetworkHost>.Instance.GameThemeArray.Count);
	}

	void OnEnterThemeEvent(EnterThemeEvent e)
	{
		Reset();
	}
}
