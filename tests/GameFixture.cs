using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

// Starts the stand-in engine on the project's Assets folder with a fresh save folder.
static class GameFixture
{
    public static readonly string Assets = FindAssets();

    public static string Start()
    {
        string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(save);
        EngineLoop.Init(Assets, save);
        return save;
    }

    // The project's Assets folder, beside the tests folder this file was built from.
    static string FindAssets([CallerFilePath] string thisFile = "")
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(thisFile)), "Assets");
    }
}
