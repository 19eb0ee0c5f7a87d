/*
 * Shows the free button only while a rewarded ad can be watched, hiding it on enable and then
 * rechecking once per second.
 */
using UnityEngine;
using System.Collections;
using CitrusFramework;
using UnityEngine.UI;

public class UIShopButton : MonoBehaviour
{
	public GameObject freeButton;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnEnable()
	{
		freeButton.SetActive (false);
		StartCoroutine (crUpdateFreeButton ());
	}

	void OnDisable()
	{
		StopAllCoroutines ();
	}

	/// <summary>
	/// Each pass waits one second and then starts a fresh copy of this coroutine. StopAllCoroutines
	/// in OnDisable ends the chain.
	/// </summary>
	IEnumerator crUpdateFreeButton()
	{
		freeButton.SetActive (UIDiamondView.CanWatchAd());
		yield return new WaitForSeconds (1.0f);
		StartCoroutine (crUpdateFreeButton ());
	}
}
