// Stand-in for Unity's Animator: keeps the parameters the game sets and the state last started by Play; plays no animation.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string mName;

        internal AnimatorStateInfo(string name)
        {
            mName = name;
        }

        public bool IsName(string name)
        {
            return mName != null && mName == name;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> mTriggers = new Dictionary<string, bool>();
        readonly Dictionary<string, bool> mBools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> mInts = new Dictionary<string, int>();
        string mState;

        public void SetTrigger(string name)
        {
            mTriggers[name] = true;
            Fire(name);
        }

        public void ResetTrigger(string name)
        {
            mTriggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            bool old = GetBool(name);
            mBools[name] = value;
            if (value && !old)
            {
                Fire(name);
            }
        }

        public void SetInteger(string name, int value)
        {
            mInts[name] = value;
        }

        // The start time within the state is not kept: nothing plays.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            mState = stateName;
            Fire(stateName);
        }

        void Fire(string name)
        {
            ListenerBinding.Fire(mGameObject, name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(mState);
        }

        // Whether a trigger is set and not yet reset, for the host to read.
        internal bool GetTrigger(string name)
        {
            return mTriggers.ContainsKey(name);
        }

        public bool GetBool(string name)
        {
            bool value;
            return mBools.TryGetValue(name, out value) && value;
        }

        public int GetInteger(string name)
        {
            int value;
            return mInts.TryGetValue(name, out value) ? value : 0;
        }
    }
}
