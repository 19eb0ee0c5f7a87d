// Stand-in for Unity UI's Graphic, MaskableGraphic, Text, Image and RawImage: colour, content and size values; nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Sizes the rectangle to the content's own size; a graphic without sized content keeps its size.
        public virtual void SetNativeSize()
        {
        }

        internal void SetSize(float width, float height)
        {
            RectTransform rt = rectTransform;
            if (rt != null)
            {
                rt.sizeDelta = new Vector2(width, height);
            }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        // Width of one character, as a share of the font size.
        const float CharWidth = 0.5f;

        static readonly Regex sTags = new Regex("<[^<>]*>");

        string mText = "";

        public string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public float lineSpacing { get; set; } = 1f;

        // Width of the text on one line: visible characters (rich-text tags left out) times the font size times CharWidth.
        public float preferredWidth
        {
            get { return sTags.Replace(mText, "").Length * fontSize * CharWidth; }
        }
    }

    public class Image : MaskableGraphic
    {
        float mFillAmount = 1f;

        public Sprite sprite { get; set; } = Sprite.Create(null, new Rect(Vector2.zero, new Vector2(100f, 100f)), Vector2.zero);

        // Kept within 0..1.
        public float fillAmount
        {
            get { return mFillAmount; }
            set { mFillAmount = Mathf.Clamp(value, 0f, 1f); }
        }

        public override void SetNativeSize()
        {
            if (sprite != null)
            {
                SetSize(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public override void SetNativeSize()
        {
            if (texture != null)
            {
                SetSize(texture.width, texture.height);
            }
        }
    }
}
