// Stand-in for Unity's Random: Range over ints (max excluded) and floats (max included).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random sSource = new System.Random();

        // Starts the sequence anew from a seed, so a run can be repeated.
        public static void InitState(int seed)
        {
            sSource = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return sSource.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            float t = (float)(sSource.Next(0, 1 << 24) / (double)((1 << 24) - 1));
            return min + (max - min) * t;
        }
    }
}
