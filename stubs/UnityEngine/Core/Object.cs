// Stand-in for Unity's Object: named engine objects, destroyed-equals-null, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;

namespace UnityEngine
{
    /// <summary>
    /// IsNull makes a destroyed object equal null and convert to false, and Instantiate, Destroy
    /// and lookups pass to Cloner or Engine.
    /// </summary>
    public class Object
    {
        internal string mName = "";
        internal bool mDestroyed;

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null && (object)c.mGameObject != null)
                {
                    return c.mGameObject.mName;
                }
                return mName;
            }
            set
            {
                Component c = this as Component;
                if (c != null && (object)c.mGameObject != null)
                {
                    c.mGameObject.mName = value;
                    return;
                }
                mName = value;
            }
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.mDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null);
        }

        /// <summary>
        /// instantiateInWorldSpace is ignored here, unlike Unity, which uses it to keep or reset
        /// the clone's world position.
        /// </summary>
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Engine.KeepOnLoad(target);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)Engine.FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindObjectOfType(type);
        }
    }
}
