// Stand-in for the Unity player's driver: what the host program and tests call to reset, run frames, load scenes and give input.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FrameTime = 1f / 30f;

        // Raised once per frame after coroutines.
        public static event Action FrameEnd
        {
            add { Engine.sFrameEnd += value; }
            remove { Engine.sFrameEnd -= value; }
        }

        // The last exception thrown by game code during a callback.
        public static Exception LastError
        {
            get { return Engine.sLastError; }
        }

        // True once the game has called Application.Quit.
        public static bool QuitRequested
        {
            get { return Application.sQuitRequested; }
        }

        // Forgets every object (without callbacks), coroutine and loaded asset; time starts at 0.
        public static void Init(string assetsFolder, string saveFolder)
        {
            Engine.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            Application.sAssetsPath = System.IO.Path.GetFullPath(assetsFolder);
            Application.sStreamingAssetsPath = System.IO.Path.Combine(Application.sAssetsPath, "StreamingAssets");
            Application.sPersistentDataPath = System.IO.Path.GetFullPath(saveFolder);
            Application.sOpenedUrls.Clear();
            Application.sQuitRequested = false;
            System.IO.Directory.CreateDirectory(Application.sPersistentDataPath);
        }

        public static void Frame()
        {
            Engine.Frame(FrameTime);
        }

        // Runs the frames that cover the given game time.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 0.0001);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        // Destroys the current scene (keeping DontDestroyOnLoad objects) and builds the named one now.
        public static void LoadScene(string name)
        {
            Engine.LoadSceneNow(name);
        }

        public static List<GameObject> Roots()
        {
            return Engine.Roots();
        }

        // The first active object whose name, or path from its root, matches.
        public static GameObject Find(string nameOrPath)
        {
            return Engine.FindActive(nameOrPath);
        }

        // Presses a Button, flips a Toggle, or sends pointer down and up to the object's components.
        public static void Click(GameObject go)
        {
            try
            {
                // Objects shown since the last frame have started before input reaches them, as in Unity.
                Engine.StartPending();
                Button button = go.GetComponent<Button>();
                Toggle toggle = go.GetComponent<Toggle>();
                if (button != null)
                {
                    // A disabled button takes no clicks, as in Unity.
                    if (button.enabled)
                    {
                        button.onClick.Invoke();
                    }
                }
                else if (toggle != null)
                {
                    toggle.isOn = !toggle.isOn;
                }
                else
                {
                    PointerEventData data = new PointerEventData();
                    data.pointerEnter = go;
                    foreach (Component c in go.mComponents.ToArray())
                    {
                        IPointerDownHandler down = c as IPointerDownHandler;
                        if (down != null)
                        {
                            down.OnPointerDown(data);
                        }
                    }
                    foreach (Component c in go.mComponents.ToArray())
                    {
                        IPointerUpHandler up = c as IPointerUpHandler;
                        if (up != null)
                        {
                            up.OnPointerUp(data);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }

        // The system sends the app to the background (true) or brings it back (false): every active behaviour
        // that has OnApplicationPause(bool) gets it.
        public static void Pause(bool paused)
        {
            foreach (GameObject go in Engine.sObjects.ToArray())
            {
                if (go.mIsAsset || go.mDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.mComponents.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    System.Reflection.MethodInfo m = mb == null || !mb.enabled ? null : mb.GetType().GetMethod("OnApplicationPause",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        null, new Type[] { typeof(bool) }, null);
                    if (m == null)
                    {
                        continue;
                    }
                    try
                    {
                        m.Invoke(mb, new object[] { paused });
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        Engine.Report(e.InnerException);
                    }
                }
            }
        }

        // The key reads as pressed (Input.GetKeyDown) during the next frame.
        public static void PressKey(KeyCode key)
        {
            Engine.sKeyNext = key;
        }
    }
}
