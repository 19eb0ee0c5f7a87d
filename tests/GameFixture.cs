using System;
using System.IO;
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

    static string FindAssets()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "src")) && Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                return Path.Combine(dir.FullName, "Assets");
            }
        }
        throw new DirectoryNotFoundException("project root not found above " + AppContext.BaseDirectory);
    }
}
