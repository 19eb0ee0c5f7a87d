/*
 * Static helpers for transforms: reparenting, destroying every child of a node, and making a rect
 * fill the parent cell it sits in.
 */
using UnityEngine;

public class TransformUtility
{
    public static void SetParent(Transform child, Transform parent, bool worldPositionStays)
    {
        child.SetParent(parent, worldPositionStays);
    }

    public static void KillChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    // Makes the rect cover the grid cell it sits in.
    public static void FullInGridCell(RectTransform rect)
    {
        RectTransform cell = rect.parent as RectTransform;
        rect.anchoredPosition = Vector2.zero;
        rect.localScale = Vector3.one;
        if (cell != null)
        {
            // Without a RectTransform parent, the size is left as it was, and only the position
            // and scale are reset.
            rect.sizeDelta = cell.sizeDelta;
        }
    }
}
