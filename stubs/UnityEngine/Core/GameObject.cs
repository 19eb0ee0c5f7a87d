// Stand-in for Unity's GameObject: a named node holding components, active state, lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A GameObject keeps its components in a list whose first entry is its Transform, registers
    /// with Engine when built, tells Engine of changes through SetActive and AddComponent, and
    /// answers lookups by walking that list and the Transform tree.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        internal bool mKeepOnLoad;
        internal string mTag = "Untagged";
        internal readonly List<Component> mComponents = new List<Component>();
        private Transform mTransform;

        public GameObject(string name)
        {
            mName = name;
            // Every new object gets a RectTransform here, while Unity gives an object made by this
            // constructor a plain Transform.
            mTransform = new RectTransform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed || mIsAsset || !mActiveSelf)
                {
                    return false;
                }
                Transform p = mTransform.mParent;
                return p == null || p.mGameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            mActiveSelf = value;
            if (activeInHierarchy != wasActive)
            {
                Engine.ActiveChanged(this, !wasActive);
            }
        }

        // Active in its own tree, whether it is in the scene or a loaded template.
        internal bool ActiveInTree()
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (!t.mGameObject.mActiveSelf)
                {
                    return false;
                }
            }
            return true;
        }

        public bool CompareTag(string tag)
        {
            // An undefined tag just compares unequal in this stub, where Unity reports an error
            // for it.
            return mTag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return mTransform;
            }
            foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(need.mType) == null)
                {
                    AddComponent(need.mType);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
            {
                if (c is T && !c.mDestroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (type.IsInstanceOfType(c) && !c.mDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.ActiveInTree())
            {
                return;
            }
            foreach (Component c in go.mComponents)
            {
                if (c is T && !c.mDestroyed)
                {
                    found.Add((T)(object)c);
                }
            }
            foreach (Transform child in go.mTransform.mChildren)
            {
                Collect(child.mGameObject, includeInactive, found);
            }
        }

        /// <summary>
        /// Inactive objects are searched too in this stub, whereas Unity's parameterless
        /// GetComponentInParent returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                T c = t.mGameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            return Engine.FindActive(name);
        }
    }
}
