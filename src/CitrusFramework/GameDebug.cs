/*
 * Passes log and error messages unchanged to Unity's Debug.Log and Debug.LogError.
 */
using UnityEngine;

namespace CitrusFramework
{
    public class GameDebug
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
