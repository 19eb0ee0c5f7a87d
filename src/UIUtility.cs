/*
 * Static helpers that write text and sprites into UI nodes and format numbers for them. SetText
 * and SetImage fill the first Text or Image found under the node, inactive ones included, and do
 * nothing if there is none. The int overloads and the fraction text both format through
 * GetNumberText.
 */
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

    public static void SetText(Transform node, int value)
    {
        SetText(node, value, false);
    }

    // With bGroupDigits, thousands are grouped: 12345 reads "12,345".
    public static void SetText(Transform node, int value, bool bGroupDigits)
    {
        SetText(node, GetNumberText(value, bGroupDigits));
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
            // This stops at the shorter of the two lists, so 3 children and 5 sprites set 3
            // images.
            SetImage(node.GetChild(i), sprites[i]);
        }
    }

    public static string GetPercentText(float value)
    {
        // A value of 0.456 scales to 45.6, which rounds to 46 and shows as "46%".
        return (int)Math.Round(value * 100f) + "%";
    }

    public static string GetFractionText(int count, int total)
    {
        return count + "/" + total;
    }

    // With bGroupDigits both numbers group their thousands; with bClamp the count shows at most
    // the total (45 of 40 stars reads "40/40").
    public static string GetFractionText(int count, int total, bool bGroupDigits, bool bClamp)
    {
        if (bClamp && count > total)
        {
            count = total;
        }
        return GetNumberText(count, bGroupDigits) + "/" + GetNumberText(total, bGroupDigits);
    }

    static string GetNumberText(int value, bool bGroupDigits)
    {
        // The invariant culture keeps the comma as the separator whatever the device's culture.
        return bGroupDigits ? value.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) : value.ToString();
    }
}
