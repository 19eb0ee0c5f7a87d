using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// Starts the stand-in engine on the project's Assets folder, as a new process would start the game.
static class GameFixture
{
    public static readonly string Assets = FindAssets();

    // A first start, with a fresh save folder.
    public static string Start()
    {
        string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(save);
        // A fresh device: nobody signed in to Facebook.
        Facebook.Unity.FB.LogOut();
        Restart(save);
        return save;
    }

    // A start on an existing save folder: nothing of an earlier run is left but what the save keeps.
    public static void Restart(string save)
    {
        EngineLoop.Init(Assets, save);
        UnityEngine.Random.InitState(1);
        // A new process: no instance of the game's plain singletons (and event registry) yet, and the start flags
        // as they begin.
        foreach (Type type in typeof(GameMain).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.FieldType == type && !type.ContainsGenericParameters)
                {
                    field.SetValue(null, null);
                }
            }
        }
        typeof(GDEDataManagerEx).GetField("bGetDataFromAssetBundle", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        UserStatusManager.bFirstTimeInLoading = true;
        UserStatusManager.bShowWeekEndSale = false;
        UserStatusManager.bShowExclusive = false;
        UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.unknown;
        UserStatusManager.currentWeeklyStatus = UserStatusManager.WeeklyCardStatus.none;
    }

    // The project's Assets folder, beside the tests folder this file was built from.
    static string FindAssets([CallerFilePath] string thisFile = "")
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(thisFile)), "Assets");
    }
}
