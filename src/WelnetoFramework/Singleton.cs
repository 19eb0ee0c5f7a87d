using UnityEngine;

namespace WelnetoFramework
{
    // The same instance as CitrusFramework.Singleton<T> gives.
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance
        {
            get { return CitrusFramework.Singleton<T>.Instance; }
        }
    }
}
