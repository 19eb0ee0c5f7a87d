/*
 * Popup that asks the player to connect Facebook. SignIn closes it if already logged in, or else
 * starts a login. A FacebookLogInEvent then runs a coroutine that closes the popup once
 * NetworkHost reports the login finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CitrusFramework;
using Facebook;
using Facebook.Unity;

public class UIFBConnectView : UIMoveAnimationView
{
	void Start()
	{
	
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

	public void SignIn()
	{
		if (FB.IsLoggedIn)
		{
			Close();
		}
		else
		{
			Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.None, -1);
		}
	}

	void OnFacebookLogInEvent(FacebookLogInEvent e)
	{
		StartCoroutine(crLogIn());
	}

	IEnumerator crLogIn()
	{
		// Buttons stay off until Close, so no second login can start while waiting.
		ToggleButtonActive(false);

		yield return new WaitForSeconds(0.2f);
		
		while (!Singleton<NetworkHost>.Instance.HaveFinishLogIn())
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(0.2f);
		
		Close();
	}
}
