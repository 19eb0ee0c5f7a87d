// Stand-in for Unity's YieldInstruction, WaitForSeconds and Coroutine: what a coroutine yields to wait.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal bool mDone;
        internal Coroutine mWaitFor;
        internal double mWaitUntil;
        internal int mResumeFrame;

        internal Coroutine()
        {
        }
    }
}
