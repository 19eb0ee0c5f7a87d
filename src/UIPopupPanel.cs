/*
 * Keeps one popup text panel as a lazily found singleton. Instance first looks for an existing
 * panel in the scene. If none is found, it loads "Pop/PopupPanel" and parents it under the object
 * named HUD. If loading fails, Instance is null. The static Show and Hide go through Instance.
 */
using UnityEngine;

public class UIPopupPanel : MonoBehaviour 
{
	#region core things
	
	private static UIPopupPanel instance;

    public Transform popupText;
	
	public static UIPopupPanel Instance
	{
		get
		{
			// Unity's overloaded bool treats a destroyed object as missing, so a destroyed panel
			// is looked up or loaded again.
			if(!instance)
			{
				instance = Object.FindObjectOfType<UIPopupPanel>();
			}
			if(!instance)
			{
				GameObject canvas = GameObject.Find("HUD");
				GameObject go = GameAssetManager.LoadUIGameObject("Pop/PopupPanel");
				// If no HUD object is found, the loaded panel is still used, just without that
				// parent.
				if(canvas != null && go != null)
				{
					go.transform.SetParent(canvas.transform, false);
				}
				if(go != null)
				{
					instance = go.GetComponent<UIPopupPanel>();
					go.transform.localScale = Vector3.one;
				}
			}
			
			return instance;
		}
	}
	
	// Use this for initialization
	void Start () {
		// A panel claims the singleton at Start only when none has been set or found yet.
		if(!instance)
			instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	#endregion
	
	#region public
	
	public static void Show(string text)
	{
		Instance.ShowText(text);
	}
    
	public void ShowText(string text)
	{
		gameObject.SetActive(true);
        UIUtility.SetText(popupText, text);
	}
    
	public static void Hide()
	{
		Instance.gameObject.SetActive(false);
	}

    public void HideSelf()
    {
        gameObject.SetActive(false);
    }

	#endregion
}
