using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameDataEditor;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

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

    // An active object by name, or by a path that starts with the name of an active object; null when none.
    public static GameObject Get(string path)
    {
        int slash = path.IndexOf('/');
        GameObject top = EngineLoop.Find(slash < 0 ? path : path.Substring(0, slash));
        if (top == null || slash < 0)
        {
            return top;
        }
        string full = path.Substring(slash);
        for (Transform t = top.transform; t != null; t = t.parent)
        {
            full = "/" + t.name + full;
        }
        return EngineLoop.Find(full.Substring(1));
    }

    public static string TextOf(string path)
    {
        return Get(path).GetComponent<Text>().text;
    }

    // Once a view's panel is in (popups turn their buttons off while they move), presses the button there and lets
    // the panel move out.
    public static void Press(string path)
    {
        EngineLoop.Run(0.5f);
        GameObject go = Get(path);
        Assert.True(go != null, path + " is not active; last error: " + EngineLoop.LastError);
        Press(go);
    }

    public static void Press(GameObject go)
    {
        EngineLoop.Click(go);
        EngineLoop.Run(0.5f);
    }

    // Runs frames until the named object is active (at most 15 game seconds) and returns it.
    public static GameObject WaitFor(string name)
    {
        for (int i = 0; i < 450 && Get(name) == null; i++)
        {
            EngineLoop.Frame();
        }
        GameObject go = Get(name);
        Assert.True(go != null, name + " did not open; last error: " + EngineLoop.LastError);
        return go;
    }

    // The game data from the local bundles: the game table names the bundle that holds it.
    public static void LoadGameData()
    {
        AssetBundle tables = LocalBundle("gametable");
        Dictionary<string, object> assetMap = Json.Deserialize(tables.LoadAsset<TextAsset>("GameAssetTable").text) as Dictionary<string, object>;
        TextAsset data = LocalBundle((string)assetMap["assets/abbundlesource/gde_data"]).LoadAsset<TextAsset>("gde_data");
        Assert.True(GDEDataManager.Init(data, false));
    }

    static AssetBundle LocalBundle(string name)
    {
        return new WWW(Path.Combine(Path.Combine(Application.streamingAssetsPath, "AssetBundles"), name)).assetBundle;
    }

    // The project's Assets folder, beside the tests folder this file was built from.
    static string FindAssets([CallerFilePath] string thisFile = "")
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(thisFile)), "Assets");
    }
}
