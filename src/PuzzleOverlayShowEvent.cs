/*
 * Event data for showing or hiding the puzzle overlay. Created with no arguments, it means hide,
 * and every hide flag defaults to true.
 */
using CitrusFramework;
using UnityEngine;

public class PuzzleOverlayShowEvent : CitrusGameEvent
{
    public bool Show;
    public bool HideTop = true;
    public bool HideBottom = true;
    public bool HideGrid = true;

    public PuzzleOverlayShowEvent(bool show = false, bool hideTop = true, bool hideBottom = true, bool hideGrid = true)
    {
        this.Show = show;
        this.HideTop = hideTop;
        this.HideBottom = hideBottom;
        this.HideGrid = hideGrid;
    }
}
