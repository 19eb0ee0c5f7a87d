// Stand-in for the Unity player loop: object registry, message calls (Awake/OnEnable/Start/Update/OnDisable/OnDestroy), coroutines, end-of-frame destroy and scene change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> sRoutines = new List<Coroutine>();
        private static readonly List<Object> sPendingDestroy = new List<Object>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMessages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static string sPendingScene;
        internal static double sTime;
        internal static int sFrame;
        internal static KeyCode sKeyNext = KeyCode.None;
        internal static KeyCode sKeyNow = KeyCode.None;
        internal static Exception sLastError;
        internal static Action sFrameEnd;
        private static readonly List<Action> sLater = new List<Action>();

        internal static void Reset()
        {
            // The old run ends as quitting ends it: every live object is disabled and destroyed first.
            foreach (GameObject root in Roots())
            {
                // OnApplicationQuit is not sent here, while Unity sends it to each behaviour
                // before quitting disables and destroys them.
                DestroyNow(root);
            }
            foreach (GameObject go in sObjects)
            {
                go.mDestroyed = true;
                foreach (Component c in go.mComponents)
                {
                    c.mDestroyed = true;
                }
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sRoutines.Clear();
            sPendingDestroy.Clear();
            sLater.Clear();
            sPendingScene = null;
            sTime = 0;
            sFrame = 0;
            sKeyNext = KeyCode.None;
            sKeyNow = KeyCode.None;
            sLastError = null;
        }

        // Runs a call at the end of the current frame, after the coroutines.
        internal static void Later(Action call)
        {
            sLater.Add(call);
        }

        internal static void Register(GameObject go)
        {
            sObjects.Add(go);
        }

        // Prints an exception thrown by game code and keeps it for tests; the frame goes on.
        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Console.Error.WriteLine("Error: " + e);
            sLastError = e;
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> map;
            if (!sMessages.TryGetValue(type, out map))
            {
                map = new Dictionary<string, MethodInfo>();
                sMessages[type] = map;
            }
            MethodInfo found;
            if (map.TryGetValue(name, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            map[name] = found;
            return found;
        }

        private static void Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(mb, null);
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                {
                    // Any message that returns an enumerator is run as a coroutine here, while
                    // Unity does this for Start but not for Awake or Update.
                    StartCoroutine(mb, routine);
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        private static bool IsLive(MonoBehaviour mb)
        {
            return !mb.mDestroyed && !mb.mGameObject.mDestroyed;
        }

        // Adds a cloned behaviour to the loop without messages; the clone's activation sends them.
        internal static void AddSilently(MonoBehaviour mb)
        {
            sBehaviours.Add(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            sBehaviours.Add(mb);
            if (c.mGameObject.activeInHierarchy)
            {
                Activate(mb);
            }
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (!mb.mAwoken)
            {
                mb.mAwoken = true;
                Send(mb, "Awake");
            }
            if (mb.mEnabled && !mb.mOnEnableCalled && IsLive(mb) && mb.mGameObject.activeInHierarchy)
            {
                mb.mOnEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            if (mb.mOnEnableCalled)
            {
                mb.mOnEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void RefreshEnabled(MonoBehaviour mb)
        {
            if (!mb.mAwoken || !IsLive(mb) || !mb.mGameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.mEnabled)
            {
                Activate(mb);
            }
            else
            {
                Deactivate(mb);
            }
        }

        // The objects of a subtree that share the root's active state change (children that are not activeSelf are skipped).
        private static List<GameObject> Affected(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddAffected(root, list, true);
            return list;
        }

        private static void AddAffected(GameObject go, List<GameObject> list, bool isRoot)
        {
            if (!isRoot && !go.mActiveSelf)
            {
                return;
            }
            list.Add(go);
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                AddAffected(child.mGameObject, list, false);
            }
        }

        private static List<MonoBehaviour> BehavioursOf(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in go.mComponents)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.mDestroyed)
                {
                    list.Add(mb);
                }
            }
            return list;
        }

        internal static void ActiveChanged(GameObject root, bool nowActive)
        {
            foreach (GameObject go in Affected(root))
            {
                foreach (MonoBehaviour mb in BehavioursOf(go))
                {
                    if (nowActive)
                    {
                        if (go.activeInHierarchy)
                        {
                            Activate(mb);
                        }
                    }
                    else
                    {
                        Deactivate(mb);
                        StopAllCoroutines(mb);
                    }
                }
            }
        }

        internal static void ParentChanged(GameObject go)
        {
            bool asset = go.transform.mParent != null && go.transform.mParent.mGameObject.mIsAsset;
            SetAsset(go, asset);
        }

        internal static void SetAsset(GameObject go, bool asset)
        {
            go.mIsAsset = asset;
            foreach (Transform child in go.transform.mChildren)
            {
                SetAsset(child.mGameObject, asset);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.mGameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.mOwner = owner;
            c.mStack.Push(routine);
            sRoutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null)
            {
                c.mDone = true;
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in sRoutines)
            {
                if (c.mOwner == (object)owner)
                {
                    c.mDone = true;
                }
            }
        }

        // Runs a coroutine until its next yield and records what it waits for.
        private static void Step(Coroutine c)
        {
            c.mWaitFor = null;
            c.mWaitUntil = 0;
            while (!c.mDone)
            {
                IEnumerator top = c.mStack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    c.mDone = true;
                    return;
                }
                if (c.mDone)
                {
                    return;
                }
                if (!moved)
                {
                    c.mStack.Pop();
                    if (c.mStack.Count == 0)
                    {
                        c.mDone = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c.mResumeFrame = sFrame + 1;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    c.mStack.Push(nested);
                    continue;
                }
                WaitForSeconds wait = y as WaitForSeconds;
                if (wait != null)
                {
                    c.mWaitUntil = sTime + wait.mSeconds;
                }
                c.mWaitFor = y as Coroutine;
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (c.mResumeFrame > sFrame)
            {
                return false;
            }
            if (c.mWaitFor != null && !c.mWaitFor.mDone)
            {
                return false;
            }
            return sTime + 0.0001f >= c.mWaitUntil;
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null || sPendingDestroy.Contains(obj))
            {
                return;
            }
            sPendingDestroy.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                AddTree(go, tree);
                if (go.activeInHierarchy)
                {
                    foreach (GameObject g in tree)
                    {
                        foreach (MonoBehaviour mb in BehavioursOf(g))
                        {
                            Deactivate(mb);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (MonoBehaviour mb in BehavioursOf(g))
                    {
                        StopAllCoroutines(mb);
                        if (mb.mAwoken)
                        {
                            Send(mb, "OnDestroy");
                        }
                    }
                }
                if (go.transform.mParent != null)
                {
                    go.transform.mParent.mChildren.Remove(go.transform);
                }
                foreach (GameObject g in tree)
                {
                    sObjects.Remove(g);
                    foreach (Component c in g.mComponents)
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null)
                        {
                            sBehaviours.Remove(mb);
                        }
                        c.mDestroyed = true;
                    }
                    g.mDestroyed = true;
                }
            }
            else if (comp != null && !(comp is Transform))
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    Deactivate(mb);
                    StopAllCoroutines(mb);
                    if (mb.mAwoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                    sBehaviours.Remove(mb);
                }
                comp.mGameObject.mComponents.Remove(comp);
                comp.mDestroyed = true;
            }
            else
            {
                // A Transform also lands here: it is only marked destroyed and stays on its
                // object. Unity refuses to destroy a Transform and logs an error instead.
                obj.mDestroyed = true;
            }
        }

        private static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                AddTree(child.mGameObject, list);
            }
        }

        private static GameObject RootOf(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (go == null && c != null)
            {
                go = c.mGameObject;
            }
            if (go == null)
            {
                return null;
            }
            Transform t = go.transform;
            while (t.mParent != null)
            {
                t = t.mParent;
            }
            return t.mGameObject;
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject root = RootOf(target);
            if (root != null)
            {
                root.mKeepOnLoad = true;
            }
        }

        internal static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in sObjects)
            {
                if (go.transform.mParent == null && !go.mIsAsset && !go.mDestroyed)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        internal static int RootIndex(GameObject go)
        {
            return Roots().IndexOf(go);
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        // The first active object whose name, or path from its root, equals the given text.
        internal static GameObject FindActive(string nameOrPath)
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (go.activeInHierarchy && (go.mName == nameOrPath || go.transform.Path() == nameOrPath))
                {
                    return go;
                }
            }
            return null;
        }

        internal static void LoadSceneAtFrameEnd(string name)
        {
            sPendingScene = name;
        }

        internal static void LoadSceneNow(string name)
        {
            sPendingScene = null;
            foreach (GameObject root in Roots())
            {
                if (!root.mKeepOnLoad)
                {
                    DestroyNow(root);
                }
            }
            ViewLoader.BuildScene(name);
        }

        // Calls Start on the live behaviours that have not started yet; input of a frame arrives after these calls.
        internal static void StartPending()
        {
            for (int i = 0; i < sBehaviours.Count; i++)
            {
                MonoBehaviour mb = sBehaviours[i];
                if (!mb.mStarted && mb.mOnEnableCalled && IsLive(mb))
                {
                    mb.mStarted = true;
                    Send(mb, "Start");
                }
            }
        }

        internal static void Frame(float frameTime)
        {
            sFrame++;
            sTime += frameTime;
            sKeyNow = sKeyNext;
            sKeyNext = KeyCode.None;
            StartPending();
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (mb.mStarted && mb.mOnEnableCalled && IsLive(mb))
                {
                    // Update is the only per-frame message sent, while Unity also sends
                    // FixedUpdate and LateUpdate, which no behaviour receives here.
                    Send(mb, "Update");
                }
            }
            foreach (Coroutine c in sRoutines.ToArray())
            {
                if (!c.mDone && Ready(c))
                {
                    Step(c);
                }
            }
            sRoutines.RemoveAll(c => c.mDone);
            foreach (Action call in sLater.ToArray())
            {
                sLater.Remove(call);
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            if (sFrameEnd != null)
            {
                try
                {
                    sFrameEnd();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            while (sPendingDestroy.Count > 0)
            {
                Object obj = sPendingDestroy[0];
                sPendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
            if (sPendingScene != null)
            {
                LoadSceneNow(sPendingScene);
            }
            sKeyNow = KeyCode.None;
        }
    }
}
