/*
 * Collects stateless helpers used around the game: weighted random picks, list padding, timed
 * effect objects, number and price formatting, font choices by language, and day-of-week rules for
 * events and weekend offers. The day rules cast DayOfWeek to an int, with Sunday as 0 and Saturday
 * as 6. The only mutable shared state is isLowMemory.
 */
using System;
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine;

public class GameUtility
{
    public const float IphoneXTopOffset = 100f;

    public const int ChristmasLevelOffset = 10000;
    public const int SunflowerLevelOffset = 11000;

    public static bool isLowMemory = false;

    /// <summary>
    /// This is a weighted pick. With probs [1,3] the total is 4 and Range(0,4) yields 0 to 3, so 0
    /// picks contents[0] and 1 to 3 pick contents[1]. The weights must sum to more than zero;
    /// otherwise the loop never breaks, i ends at probs.Count, and contents[i] is out of range.
    /// </summary>
    public static T RandomFromList<T>(List<T> contents, List<int> probs)
    {
        if (contents.Count != probs.Count)
        {
            GameDebug.LogError("Not same count from contents and probs");
            return default(T);
        }

        var total = 0;
        foreach (var p in probs)
        {
            total += p;
        }

        var randomIdx = UnityEngine.Random.Range(0, total);
        total = 0;
        int i;
        for (i = 0; i < probs.Count; i++)
        {
            total += probs[i];
            if (randomIdx < total)
            {
                break;
            }
        }

        return contents[i];
    }

    /// <summary>
    /// Uses the same weighted draw as RandomFromList but returns the index. With all weights zero
    /// it returns probs.Count.
    /// </summary>
    public static int GetRandomIndexFromList(List<int> probs)
    {
        var total = 0;
        foreach (var p in probs)
        {
            total += p;
        }

        var randomIdx = UnityEngine.Random.Range(0, total);
        total = 0;
        int i;
        for (i = 0; i < probs.Count; i++)
        {
            total += probs[i];
            if (randomIdx < total)
            {
                break;
            }
        }

        return i;
    }

    /// <summary>
    /// Pads the list with defaultValue until index is a valid position. A negative index adds
    /// nothing.
    /// </summary>
    public static void AutoExpandList<T>(List<T> list, int index, T defaultValue)
    {
        while (index >= list.Count)
        {
            list.Add(defaultValue);
        }
    }

    /// <summary>
    /// If the load fails, cb runs at once and null is returned. With timer above zero, the object
    /// is unloaded after timer seconds and cb runs after that. With timer zero or less, the caller
    /// keeps the object and cb never runs.
    /// </summary>
    public static GameObject PlayPooledAuto(string path, Transform parent,
        Vector3 worldPosition, Vector3 localScale, Quaternion localRot, Callback cb = null, float timer = 1.0f)
    {
        GameObject eff = GameMain.Instance.LoadObject(path);
        if (eff == null)
        {
            if (cb != null)
            {
                cb();
            }

            return null;
        }

        eff.transform.position = worldPosition;
        eff.transform.localScale = localScale;
        eff.transform.localRotation = localRot;
        // The true argument keeps the world position set above; local scale is then reset to one.
        eff.transform.SetParent(parent, true);
        eff.transform.localScale = Vector3.one;

        if (timer > 0)
        {
            UnityTimer.Start(GameMain.Instance, timer, () =>
            {
                GameMain.UnloadObject(eff);
                if (cb != null)
                {
                    cb();
                }
            });
        }

        return eff;
    }

    /// <summary>
    /// Numbers from 100000 up are shown in whole thousands, truncated: 123456 gives "123K".
    /// Negative numbers are always returned as plain digits.
    /// </summary>
    public static string TransformToShorterForm(int number)
    {
        if (number < 100000)
        {
            return number.ToString();
        }

        return (number / 1000).ToString() + "K";
    }

    public static bool NeedUsingDefaultFont()
    {
        if (I2.Loc.LocalizationManager.CurrentLanguage == "Chinese (Simplified)")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns a text scale factor for the current localization language. Languages not listed here
    /// use 1.
    /// </summary>
    public static float GetFontScaleFactor()
    {
        if (I2.Loc.LocalizationManager.CurrentLanguage == "French (Standard)")
        {
            return 0.78f;
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "German (Standard)")
        {
            return 0.8f;
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Spanish (Spain)")
        {
            return 0.85f;
        }

        return 1.0f;
    }

    /// <summary>
    /// Upper-cases the string, then strips its leading letters: "usd4.99" gives "4.99". If every
    /// character is a letter, index stays 0 and the whole upper-cased string is returned.
    /// </summary>
    public static string ShortenPriceString(string origin)
    {
        origin = origin.ToUpper();
        char[] charArray = origin.ToCharArray();
        if (charArray.Length <= 0)
        {
            return origin;
        }

        int index = 0;
        for (int i = 0; i < charArray.Length; i++)
        {
            if (charArray[i] >= 'A' && charArray[i] <= 'Z')
            {
                continue;
            }

            index = i;
            break;
        }

        return origin.Substring(index);
    }

    public static bool IsInThemeTime()
    {
        return false;
    }

    /// <summary>
    /// Returns false Tuesday through Thursday and true Friday through Monday.
    /// </summary>
    public static bool IsInEventTime(DateTime current)
    {
        int dayOfWeek = (int) current.DayOfWeek;

        if (dayOfWeek == 2 || dayOfWeek == 3 || dayOfWeek == 4)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sunday returns 1 and Saturday returns 2; every weekday returns 0.
    /// </summary>
    public static int WeekEndLeftDays()
    {
        DateTime unbiasedTime = UnbiasedTime.Instance.Now();
        var dayOfWeek = (int) unbiasedTime.DayOfWeek;
        int result = 0;
        if (dayOfWeek == 0)
        {
            result = 1;
        }
        else if (dayOfWeek == 6)
        {
            result = 2;
        }

        return result;
    }

    /// <summary>
    /// The text left after removing the prefix must be an integer, or int.Parse throws. A remainder
    /// of 3 gives index 2, and 6 gives 5, which is remapped to 3.
    /// </summary>
    public static int GetPackageIndex(string packageId)
    {
        int result = int.Parse(packageId.Replace("com.keplerlite.pack", string.Empty)) - 1;
        if (result == 5)
        {
            result = 3;
        }

        return result;
    }

    /// <summary>
    /// Sunday gives 2, Monday 1, Friday 4 and Saturday 3; Tuesday to Thursday give 1.
    /// </summary>
    public static int GetEventLeftDays()
    {
        int dayOfWeek = (int) UnbiasedTime.Instance.Now().DayOfWeek;

        if (dayOfWeek == 0 || dayOfWeek == 1)
        {
            return 2 - dayOfWeek;
        }

        if (dayOfWeek == 5 || dayOfWeek == 6)
        {
            return 9 - dayOfWeek;
        }


        return 1;
    }

    /// <summary>
    /// Counts days from midnight of the tick's date, with that date as day 1. For a tick at 15:00
    /// yesterday and current at 10:00 today, the span is 34 h, or 1.42 days; the cast truncates
    /// this to 1, and adding 1 gives 2. A tick of 0 dates from year 1 and gives a very large count.
    /// </summary>
    public static long CalculateTheDayAfterTick(long tick, DateTime current)
    {
        DateTime dt = new DateTime().AddTicks(tick);
        DateTime beginDt = new DateTime(dt.Year, dt.Month, dt.Day);
        return (long) (current - beginDt).TotalDays + 1;
    }

    /// <summary>
    /// Returns 0 when the text left after removing the prefix is not an integer.
    /// </summary>
    public static int SwitchDiamondIdToInt(string id)
    {
        int result = 0;
        int.TryParse(id.Replace("com.keplerlite.diamond", string.Empty), out result);
        return result;
    }
}
