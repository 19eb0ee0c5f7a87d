// Stand-in for Unity's small static services: Time, Debug, Application, Screen, Input, SystemInfo, Profiler, Caching, and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return EngineLoop.FrameTime; }
        }

        public static float time
        {
            get { return (float)Engine.sTime; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        internal static string sPersistentDataPath = "";
        internal static string sStreamingAssetsPath = "";
        internal static string sAssetsPath = "";
        internal static readonly List<string> sOpenedUrls = new List<string>();
        internal static bool sQuitRequested;

        public static string persistentDataPath
        {
            get { return sPersistentDataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return sStreamingAssetsPath; }
        }

        // The stand-in runs as a desktop Linux player.
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        // Records the request; the stand-in does not leave the frame loop by itself.
        public static void Quit()
        {
            sQuitRequested = true;
            Console.Error.WriteLine("Application.Quit");
        }

        // Records the address; nothing is opened.
        public static void OpenURL(string url)
        {
            sOpenedUrls.Add(url);
            Console.Error.WriteLine("Application.OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        // True during the frame after the host pressed the key.
        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && Engine.sKeyNow == key;
        }
    }

    public static class SystemInfo
    {
        // Memory available to this process, in megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }

    public static class Caching
    {
        // Bundles are folders on disk, so the cache is always ready.
        public static bool ready
        {
            get { return true; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    // Types named here are added before the component that requires them.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type mType;

        public RequireComponent(Type requiredComponent)
        {
            mType = requiredComponent;
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name)
        {
        }

        public static void EndSample()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is built at the end of the current frame.
        public static void LoadScene(string sceneName)
        {
            Engine.LoadSceneAtFrameEnd(sceneName);
        }
    }
}
