using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIUtility
{
    public static void SetText(Transform node, string text)
    {
        Text label = node.GetComponentInChildren<Text>(true);
        if (label != null)
        {
            label.text = text;
        }
    }

    public static void SetImage(Transform node, Sprite sprite)
    {
        Image image = node.GetComponentInChildren<Image>(true);
        if (image != null)
        {
            image.sprite = sprite;
        }
    }

    // Gives the i-th child the i-th sprite.
    public static void SetChildrenImage(Transform node, List<Sprite> sprites)
    {
        for (int i = 0; i < node.childCount && i < sprites.Count; i++)
        {
            SetImage(node.GetChild(i), sprites[i]);
        }
    }

    public static string GetPercentText(float value)
    {
        return (int)Math.Round(value * 100f) + "%";
    }

    public static string GetFractionText(int count, int total)
    {
        return count + "/" + total;
    }
}
