/*
 * Keeps handlers per exact event type and calls them in the order they were added. An exception
 * thrown by a handler reaches the caller of Raise with its own stack trace.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace CitrusFramework
{
    // One registry of listeners by event type; WelnetoEventManager dispatches on it too.
    public class CitrusEventManager
    {
        static CitrusEventManager mInstance;
        public static CitrusEventManager instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new CitrusEventManager();
                }
                return mInstance;
            }
        }

        Dictionary<Type, List<Delegate>> mListeners = new Dictionary<Type, List<Delegate>>();

        public void AddListener<T>(Action<T> handler)
        {
            AddListener<T>(handler, false);
        }

        public void AddListener<T>(Action<T> handler, bool bPersistent)
        {
            List<Delegate> list;
            if (!mListeners.TryGetValue(typeof(T), out list))
            {
                list = new List<Delegate>();
                mListeners[typeof(T)] = list;
            }
            // The same handler is stored only once, so adding it twice still calls it once per
            // event.
            if (!list.Contains(handler))
            {
                list.Add(handler);
            }
        }

        public void RemoveListener<T>(Action<T> handler)
        {
            List<Delegate> list;
            if (mListeners.TryGetValue(typeof(T), out list))
            {
                list.Remove(handler);
            }
        }

        public void Raise<T>(T e)
        {
            // Dispatch goes by the event's runtime type, not by T, and only exact type matches are
            // found.
            Raise((object)e);
        }

        public void Raise(object e)
        {
            List<Delegate> list;
            if (e == null || !mListeners.TryGetValue(e.GetType(), out list))
            {
                return;
            }
            // Iterates over a copy, so handlers may add or remove listeners during dispatch. A
            // handler removed by an earlier one is skipped, and one added now waits for the next
            // raise.
            foreach (Delegate handler in list.ToArray())
            {
                if (list.Contains(handler))
                {
                    try
                    {
                        handler.DynamicInvoke(e);
                    }
                    catch (TargetInvocationException ex)
                    {
                        // Rethrows the handler's own exception with its stack trace, so handlers
                        // later in the list are not called.
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
            }
        }
    }
}
