/*
 * Builds the planet grid at Start. It creates planet count + 3 cells and calls UpdateInformation
 * on each right after it is created, so each planet's own Start already sees its index. Each
 * planet image is also added to the map HUD's locators. centerFunc.Init runs only after every cell
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlanetIndexView : MonoBehaviour
{
    public Transform planetGrid;
    public GameObject planetPrefab;
    public CenterOnChild centerFunc;

    void Start()
    {
        for (int i = 0; i < GameLevelManager.Instance.GetPlanetCount() + 3; ++i )
        {
            GameObject obj = Instantiate(planetPrefab);
            obj.transform.SetParent(planetGrid, false);

            UIPlanet uiPlanet = obj.GetComponent<UIPlanet>();
            uiPlanet.UpdateInformation(i);

            GameMenuMain.Instance.mapHud.locators.Add(uiPlanet.planetImage.GetComponent<RectTransform>());
        }

        centerFunc.Init();
    }

    void Update()
    {
    }
}
