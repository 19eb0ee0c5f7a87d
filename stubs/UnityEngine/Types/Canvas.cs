// Stand-in for Unity's Canvas and CanvasGroup: sorting values and group alpha; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        // Layout is not computed, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        float mAlpha = 1f;

        // Kept within 0..1.
        public float alpha
        {
            get { return mAlpha; }
            set { mAlpha = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}
