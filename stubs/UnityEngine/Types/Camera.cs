// Stand-in for Unity's Camera: Camera.main finds a camera (making one if there is none); screen and world points are the same.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera sMain;

        public static Camera main
        {
            get
            {
                if (sMain == null)
                {
                    sMain = FindObjectOfType<Camera>();
                }
                if (sMain == null)
                {
                    sMain = new GameObject("Main Camera").AddComponent<Camera>();
                }
                return sMain;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }
}
