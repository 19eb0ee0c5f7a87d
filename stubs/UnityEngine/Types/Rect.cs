// Stand-in for Unity's Rect (a position and size) and RectOffset (edge paddings).
using System;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(Vector2 position, Vector2 size)
        {
            x = position.x;
            y = position.y;
            width = size.x;
            height = size.y;
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int top;
    }
}
