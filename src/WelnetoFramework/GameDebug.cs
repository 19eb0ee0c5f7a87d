/*
 * Passes each error message unchanged to CitrusFramework.GameDebug.LogError.
 */
namespace WelnetoFramework
{
    public class GameDebug
    {
        public static void LogError(string message)
        {
            CitrusFramework.GameDebug.LogError(message);
        }
    }
}
