/*
 * Controls a tutorial overlay. A click on the mask goes to the tutorial controller with -1,
 * ShowMask fires the Show or Hide animator trigger, and the shield content can be switched on or
 * off.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UITutorialMask : MonoBehaviourEx
{
	public Animator anim;
	public GameObject content;

	public void OnClickMask ()
	{
		GameTutorialMain.Instance.CheckIsTutorialBtn (-1);
	}

	public void ShowMask (bool bShow)
	{
		if (bShow) {
			// Animator triggers stay set until they are used, so the opposite trigger is reset
			// first to keep it from firing after this call.
			anim.ResetTrigger ("Hide");
			anim.SetTrigger ("Show");
		} else {
			anim.ResetTrigger ("Show");
			anim.SetTrigger ("Hide");
		}
	}

	public void HideShield ()
	{
		content.SetActive (false);
	}

	public void ShowShield ()
	{
		content.SetActive (true);
	}
}
