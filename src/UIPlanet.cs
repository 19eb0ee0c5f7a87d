/*
 * Each UIPlanet is one cell of the planet grid. UpdateInformation(i) runs first, when the grid is
 * built, and stores index as i - 1. Start then uses that index to decide whether the planet is
 * locked and greyed out. A RemoveGreyScaleEvent carrying the same id clears the grey material and
 * the lock. ClickPlanet acts only while the planet is centred: it opens the planet's world through
 * a cloud transition, or, for a locked planet, may show the unlock view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class RemoveGreyScaleEvent : CitrusGameEvent
{
    /// <summary>
    /// Compared with UIPlanet.index, which is the grid position minus one.
    /// </summary>
    public int PlanetId;

    public RemoveGreyScaleEvent(int planetId)
    {
        PlanetId = planetId;
    }
}

public class UIPlanet : MonoBehaviour
{
    public List<Sprite> arrayOfPlanets;
    public Image planetImage;
    public Material grey;

    bool locked = false;
    /// <summary>
    /// Stays -1 until UpdateInformation runs.
    /// </summary>
    int index = -1;

    void Start()
    {
        int unlockingWorld = UserStatusManager.Instance.GetUnlockWorld();

        // Indexes at or beyond the planet count never get a lock check.
        if (index < GameLevelManager.Instance.GetPlanetCount())
        {
            // The lock looks at the maximum world of the planet before this one (index - 1). For
            // example, with world 4 unlocking and a maximum world of 7, 7 >= 4 + 3, so the planet
            // is locked.
            int nMaxWorldID = GameLevelManager.Instance.MaxWorldOnPlanet(index - 1);
            locked = nMaxWorldID >= unlockingWorld + 3;

            if (locked)
            {
                planetImage.material = grey;
            }
        }
    }

    void Update()
    {
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<RemoveGreyScaleEvent>(OnRemoveGreyScaleEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<RemoveGreyScaleEvent>(OnRemoveGreyScaleEvent);
    }

    void OnRemoveGreyScaleEvent(RemoveGreyScaleEvent e)
    {
        if(e.PlanetId == index)
        {
            planetImage.material = null;
            locked = false;
        }
    }

    public void UpdateInformation(int i)
    {
        // The grid has planet count + 3 cells. Cells 1 to count + 1 get indexes 0 to count. The
        // last of these, index == count, fails the checks in Start and ClickPlanet, so it is shown
        // but never locked and never clickable.
        index = i - 1;

        // first and last grid is invisible
        if (i == 0 || i == GameLevelManager.Instance.GetPlanetCount() + 2)
        {
            planetImage.gameObject.SetActive(false);
            return;
        }

        // the index may be greater than the planet sprites' count
        planetImage.gameObject.SetActive(true);
        // When there are more cells than sprites, the last sprite is reused.
        if (i - 1 < arrayOfPlanets.Count)
        {
            planetImage.sprite = arrayOfPlanets[i - 1];
        }
        else
        {
            planetImage.sprite = arrayOfPlanets[arrayOfPlanets.Count - 1];
        }

        planetImage.SetNativeSize();
    }

    public void ClickPlanet()
    {
        if (!planetImage.GetComponent<UIUpdateScale>().IsInTheCenter())
            return;

        // This is the display-only last cell described in UpdateInformation.
        if (index >= GameLevelManager.Instance.GetPlanetCount())
            return;

        int nMaxWorldID = GameLevelManager.Instance.MaxWorldOnPlanet(index - 1);

        int nMaxLevelID = UserStatusManager.Instance.GetClearedLevel();

        // Until the tutorial levels are cleared, only the first planet (index 0) responds.
        if (nMaxLevelID < GameLevelManager.Instance.GetTutorLevelCount() && index > 0)
            return;

        if (!locked)
        {
            // During the tutorial, input is blocked for the whole sequence: a 0.6 s wait, the
            // cloud transition, then 0.4 s before the world opens and input is released.
            if(GameTutorialManager.Instance.RunTutorial)
            {
                CitrusEventManager.instance.Raise(new BlockUserInput(true, false));
                UnityTimer.Start(GameMenuMain.Instance, 0.6f, ()=>
                {
                    GameMenuMain.Instance.PlayTransitionCloud();
                    UnityTimer.Start(GameMenuMain.Instance, 0.4f, ()=>
                    {
                        CitrusEventManager.instance.Raise(new BlockUserInput(false, false));

                        GameMenuMain.Instance.ShowWorldWithIndex(index);
                    });
                });

            }else
            {
                GameMenuMain.Instance.PlayTransitionCloud();
                UnityTimer.Start(GameMenuMain.Instance, 0.4f, ()=>
                {
                    GameMenuMain.Instance.ShowWorldWithIndex(index);
                });
            }

            GameTutorialMain.Instance.CheckIsTutorialBtn((int)TutorialBtns.WORLD_BTN);

        }
        else if (GameMenuMain.Instance.NeedUnlockEnteringMap(nMaxLevelID))
        {
            // The unlock view opens only on the planet that holds the player's cleared level, and
            // it is passed nMaxWorldID - 2.
            if (index == GameLevelManager.Instance.ChangeLevelToPlanet(nMaxLevelID))
            {
                GameMenuMain.Instance.ShowUnlockWorldView(nMaxWorldID - 2);
            }
        }
    }
}
