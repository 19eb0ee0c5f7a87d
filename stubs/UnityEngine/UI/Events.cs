// Stand-in for Unity's UnityEvent family: listener lists that Invoke calls in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Listeners bound by a view description, as the editor binds them; they outlive RemoveAllListeners.
        readonly List<UnityAction> mPersistent = new List<UnityAction>();

        internal void AddPersistentListener(UnityAction call)
        {
            mPersistent.Add(call);
        }

        public abstract void RemoveAllListeners();

        // Persistent listeners run first, then the ones added by code; a listener added
        // or removed during Invoke takes effect on the next Invoke.
        internal void InvokePersistent()
        {
            foreach (UnityAction call in mPersistent.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> mCalls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mCalls.Add(call);
        }

        public override void RemoveAllListeners()
        {
            mCalls.Clear();
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in mCalls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            mCalls.Add(call);
        }

        public override void RemoveAllListeners()
        {
            mCalls.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (UnityAction<T0> call in mCalls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
