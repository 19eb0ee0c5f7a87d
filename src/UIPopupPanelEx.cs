/*
 * Shows a popup with a main text, optional top and bottom texts and an optional confirm button.
 * The static Show goes through Instance, which takes any panel already in the scene or else loads
 * the PopupPanelEx prefab and parents it under the HUD object when both exist. Each call sets or
 * hides every part again, so nothing from an earlier popup carries over.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using DG.Tweening;

public class UIPopupPanelEx : UIPopupPanel
{
	public Transform topText;
	public Transform bottomText;
	public Button 	confirmBtn;
	
	private static UIPopupPanelEx instance;
	/// <summary>
	/// Instance can still be null if no panel exists and the prefab fails to load.
	/// </summary>
	public static UIPopupPanelEx Instance
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType<UIPopupPanelEx>();
			}

			if (!instance)
			{
				GameObject hud = GameObject.Find("HUD");
				GameObject root = GameAssetManager.LoadUIGameObject("Pop/PopupPanelEx");
					
				if (hud != null && root != null)
				{
					root.transform.SetParent(hud.transform, false);
				}

				if (root != null)
				{
					instance = root.GetComponent<UIPopupPanelEx>();
					root.transform.localScale = Vector3.one;
				}
			}
			return instance;
		}
	}
	/// <summary>
	/// Registers a panel placed in the scene if the getter has not already found one.
	/// </summary>
	void Start(){
		if (!instance)
		{
			instance = this;
		}
	}

	void Update()
	{

	}
	public static void Show(string text, string topText = null, string bottomText = null, string BtnText = null, Callback btnCallback = null)
	{
		Instance.ShowSelf(text,topText,bottomText,BtnText,btnCallback);
	}
	public void ShowSelf(string text, string topText = null, string bottomText = null, string BtnText = null, Callback btnCallback = null)
	{
		ShowText(text);
		SetText(this.topText, topText);
		SetText(this.bottomText, bottomText);
		SetButton(confirmBtn, BtnText, btnCallback);
	}

	void SetText(Transform t, string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			t.gameObject.SetActive(false);
		}
		else
		{
			t.gameObject.SetActive(true);
			UIUtility.SetText(t,text);
		}
	}
	void SetButton(Button button, string text, Callback cb){
		// Listeners are cleared first so a callback from an earlier popup never fires on this one.
		button.onClick.RemoveAllListeners();
		if (string.IsNullOrEmpty(text))
		{
			button.gameObject.SetActive(false);
		}
		else
		{
			button.gameObject.SetActive(true);
			UIUtility.SetText(button.transform,text);
			if(cb!=null){
				button.enabled = true;
				button.onClick.AddListener( () => {
					cb();
				} );
			}
			else{
				// With a label but no callback the button stays visible but its Button component
				// is disabled and it does nothing; a later call with a callback enables it again.
				button.enabled = false;
			}
		}
	}
}
