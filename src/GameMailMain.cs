using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mail side menu's views (friend requests, gifts); HideAllViews closes them all when the menu
/// slides out.
/// </summary>
public class GameMailMain : MonoBehaviour
{
    public List<GameObject> views = new List<GameObject>();

    private static GameMailMain mSelf;
    public static GameMailMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = GameObject.FindObjectOfType<GameMailMain>();
            }
            return mSelf;
        }
    }

    public void HideAllViews()
    {
        foreach (GameObject view in views)
        {
            view.SetActive(false);
        }
    }
}
