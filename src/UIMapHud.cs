using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map's heads-up layer: the top menu and the places (one per planet) that the map
/// points at.
/// </summary>
public class UIMapHud : MonoBehaviour
{
    public List<RectTransform> locators = new List<RectTransform>();
    public UIMapTopMenu topMenu;
}
