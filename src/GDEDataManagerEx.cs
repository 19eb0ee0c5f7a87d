/*
 * Loads the game data table once from a text asset and records whether that load succeeded.
 * NotificationUtility checks GotData before it schedules anything.
 */
using UnityEngine;
using System;
using CitrusFramework;
using GameDataEditor;
using I2.Loc;

public class GDEDataManagerEx : GDEDataManager
{
    private static bool bGetDataFromAssetBundle = false;
    public static void InitData(string fileName)
    {
        InitFromAssetBundle(fileName);
    }

    private static bool InitFromAssetBundle(string filePath)
    {
        bool result = true;
        // Once a load has succeeded, later calls return at once without loading again.
        if (bGetDataFromAssetBundle)
        {
            return result;
        }
        else
        {
            try
            {
                TextAsset data = Singleton<GameAssetManager>.Instance.LoadAsset<TextAsset>(filePath, false);
                GDEDataManager.Init(data, false);
                bGetDataFromAssetBundle = true;
            }
            catch (Exception e)
            {
                // On failure the flag stays false, so the next InitData call tries again. InitData
                // ignores the returned result.
                Debug.LogError(e);
                result = false;
            }
        }

        return result;
    }

    public static bool GotData()
    {
        return bGetDataFromAssetBundle;
    }
}
