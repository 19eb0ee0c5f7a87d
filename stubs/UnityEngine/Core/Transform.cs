// Stand-in for Unity's Transform: the parent/child tree of GameObjects and their sibling order.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public int GetSiblingIndex()
        {
            return mParent == null ? Engine.RootIndex(mGameObject) : mParent.mChildren.IndexOf(this);
        }

        /// <summary>
        /// A root object keeps its place in this stub, while Unity reorders it among the scene's
        /// roots.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (mParent == null)
            {
                return;
            }
            mParent.mChildren.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > mParent.mChildren.Count)
            {
                index = mParent.mChildren.Count;
            }
            mParent.mChildren.Insert(index, this);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == mParent)
            {
                return;
            }
            for (Transform t = newParent; t != null; t = t.mParent)
            {
                if (t == this)
                {
                    return;
                }
            }
            bool wasActive = mGameObject.activeInHierarchy;
            KeepWorld keep = worldPositionStays ? SaveWorld() : null;
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            mParent = newParent;
            if (newParent != null)
            {
                newParent.mChildren.Add(this);
                mGameObject.mIsAsset = newParent.mGameObject.mIsAsset;
            }
            if (keep != null)
            {
                RestoreWorld(keep);
            }
            Engine.ParentChanged(mGameObject);
            bool nowActive = mGameObject.activeInHierarchy;
            if (nowActive != wasActive)
            {
                Engine.ActiveChanged(mGameObject, nowActive);
            }
        }

        // Path of this transform from its root, names joined with '/'.
        internal string Path()
        {
            return mParent == null ? mGameObject.mName : mParent.Path() + "/" + mGameObject.mName;
        }

        // Finds a descendant by a '/'-separated path of child names.
        internal Transform FindPath(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.mChildren)
                {
                    if (c.mGameObject.mName == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }
    }
}
