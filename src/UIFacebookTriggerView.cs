/*
 * Popup offering a coin reward for a Facebook login. Start shows the configured amount. LogIn
 * starts a login unless one is already active. A FacebookLogInEvent closes the popup, and in the
 * main menu PostClose then runs the menu's post-close window processing.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using Facebook;
using Facebook.Unity;

public class UIFacebookTriggerView : UIMoveAnimationView
{
	public Text earning;

	void Start()
	{
		// A configured value of 50 shows as "+50".
		earning.text = "+" + GameValueManager.Instance.GetValue(GameValueManager.GameValueType.FacebookReward).Value;
	}

	void Update()
	{
		
	}
	
	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<FacebookLogInEvent>(OnFacebookLogInEvent);
	}
	
	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<FacebookLogInEvent>(OnFacebookLogInEvent);
	}

	void OnFacebookLogInEvent(FacebookLogInEvent e)
	{
		Close();
	}
	
	public override void PostClose()
	{
		base.PostClose();
		if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu)
		{
			GameMenuMain.Instance.StartCoroutine(GameMenuMain.Instance.crProcessWindowPostClose(false));
		}
	}

	public void LogIn()
	{
		if (!FB.IsLoggedIn)
		{
			Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.None, -1);
		}
	}
}
