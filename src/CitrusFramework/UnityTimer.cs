using System.Collections;
using UnityEngine;

namespace CitrusFramework
{
    // Calls a callback after a delay, on the coroutines of a given behaviour or of the timer itself.
    public class UnityTimer : Singleton<UnityTimer>
    {
        public static void Start(MonoBehaviour host, float delay, Callback callback)
        {
            host.StartCoroutine(crWait(delay, callback));
        }

        public void StartTimer(float delay, Callback callback)
        {
            Start(this, delay, callback);
        }

        public void StartTimer(MonoBehaviour host, float delay, Callback callback)
        {
            Start(host, delay, callback);
        }

        public void ClearALL()
        {
            StopAllCoroutines();
        }

        static IEnumerator crWait(float delay, Callback callback)
        {
            yield return new WaitForSeconds(delay);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
