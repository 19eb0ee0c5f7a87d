/*
 * When the level manager reports a banner, this RectTransform is moved up 75 units and given a
 * height of 150, once, at Awake.
 */
using UnityEngine;

public class UIPanAdjustment : MonoBehaviour {

	void Awake ()
    {
        if (GameLevelManager.Instance.HaveBanner)
        {
            RectTransform rt = GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(0.0f, 75.0f);
            rt.sizeDelta = new Vector2(0.0f, 150.0f);
        }
    }

    void Update ()
    {
		
	}
}
