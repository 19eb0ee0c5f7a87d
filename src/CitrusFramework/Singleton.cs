using UnityEngine;

namespace CitrusFramework
{
    // The one component of type T: the one in the scene, or a new object that lives across scenes.
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<T>();
                    if (mInstance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        mInstance = go.AddComponent<T>();
                    }
                }
                return mInstance;
            }
        }
    }
}
