// Stand-in for Unity's asset types Texture, Texture2D, Sprite, Material, Font and AudioClip: named data, no rendering or sound.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] mPixels;

        // The encoded image last given to LoadImage.
        internal byte[] imageData;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        // Reads the size from a PNG header and keeps the bytes; pixels are not decoded and stay blank.
        // Data that is not a PNG is refused and leaves the texture as it was.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                return false;
            }
            imageData = data;
            Resize(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
            return true;
        }

        // Coordinates outside the texture read the nearest edge pixel.
        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            x = Math.Min(Math.Max(x, 0), width - 1);
            y = Math.Min(Math.Max(y, 0), height - 1);
            return mPixels[y * width + x];
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            mPixels = new Color[w * h];
        }

        static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.rect = rect;
            return sprite;
        }
    }

    public class Material : Object
    {
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
        // Seconds; set by whatever loads the clip.
        public float length { get; internal set; }
    }
}
