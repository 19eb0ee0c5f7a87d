/*
 * Gives callers a lazily created WelnetoEventManager whose add, remove and raise calls each pass
 * straight through to CitrusEventManager.instance. The wrapper holds no listeners itself, so a
 * handler added through either manager can be removed through the other.
 */
using System;
using CitrusFramework;

namespace WelnetoFramework
{
    // The same registry as CitrusEventManager, so an event is heard whichever manager raised it.
    public class WelnetoEventManager
    {
        static WelnetoEventManager mInstance;
        public static WelnetoEventManager instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new WelnetoEventManager();
                }
                return mInstance;
            }
        }

        public void AddListener<T>(Action<T> handler)
        {
            CitrusEventManager.instance.AddListener<T>(handler);
        }

        public void RemoveListener<T>(Action<T> handler)
        {
            CitrusEventManager.instance.RemoveListener<T>(handler);
        }

        public void Raise(object e)
        {
            CitrusEventManager.instance.Raise(e);
        }
    }
}
