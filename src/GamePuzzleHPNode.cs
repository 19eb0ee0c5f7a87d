using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A piece that shows its remaining hit points with one sprite per stage. The sprite is applied
/// whenever the hit points change.
/// </summary>
public class GamePuzzleHPNode : GamePuzzleNode
{
    public List<Sprite> HPTextures = new List<Sprite>();

    private int mShownHitPoint = int.MinValue;

    /// <summary>
    /// One sprite per hit point, starting with 1 hit point at index 0; out-of-range values use the
    /// nearest end.
    /// </summary>
    protected virtual Sprite GetCurrentHPTexture()
    {
        int idx = NodeInstance.HitPoint - 1;
        if (idx < 0)
        {
            idx = 0;
        }
        if (idx > HPTextures.Count - 1)
        {
            idx = HPTextures.Count - 1;
        }
        return HPTextures[idx];
    }

    public override void Reset()
    {
        base.Reset();
        mShownHitPoint = int.MinValue;
    }

    protected override void Update()
    {
        base.Update();

        // Pieces without stage sprites have nothing to show.
        if (NodeInstance != null && HPTextures.Count > 0 && NodeInstance.HitPoint != mShownHitPoint)
        {
            mShownHitPoint = NodeInstance.HitPoint;
            Image img = GetComponent<Image>();
            Sprite sprite = GetCurrentHPTexture();
            if (img != null && sprite != null)
            {
                img.sprite = sprite;
            }
        }
    }
}
