/*
 * OnBoosterSelected passes a fixed 1 to GameTutorialMain.CheckIsTutorialBtn, whatever ItemId
 * holds.
 */
using CitrusFramework;
using UnityEngine;

public class UIStartBoost : MonoBehaviour
{
    public int ItemId;

    void Start()
    {

    }

    void Update()
    {

    }

    public void OnBoosterSelected()

    {
        GameTutorialMain.Instance.CheckIsTutorialBtn(1);
    }
}
