/*
 * Swaps the sprites of up to three images to match a button state. Each state handler passes a
 * state index. Each target image looks up its own sprite list by position and takes the sprite at
 * that index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIButtonImagesSwap : MonoBehaviourEx
{
    public bool autoNormal = true;
    public List<Image> targetImages = new List<Image>();
    public List<Sprite> Image1SpriteSwap = new List<Sprite>();
    public List<Sprite> Image2SpriteSwap = new List<Sprite>();
    public List<Sprite> Image3SpriteSwap = new List<Sprite>();

    public void ShowNormalSprite()
    {
        SetTargetsSpriteByIndex((int)UIButtonImageIndex.Normal);
    }

    public void OnNormalSprite()
    {
        // With autoNormal off, the normal-state callback does nothing and the last sprite stays
        // until ShowNormalSprite is called.
        if (autoNormal)
        {
            ShowNormalSprite();
        }
    }
    public void OnHighlightedSprite()
    {
        SetTargetsSpriteByIndex((int)UIButtonImageIndex.Highlight);
        
    }

    public void OnPressedSprite()
    {
        SetTargetsSpriteByIndex((int)UIButtonImageIndex.Pressed);
    }

    public void OnDisabledSprite()
    {
        SetTargetsSpriteByIndex((int)UIButtonImageIndex.Disabled);
    }



    void SetTargetsSpriteByIndex(int index)
    {
        for (int i = 0; i < targetImages.Count; i++)
        {
            List<Sprite> sprites = GetSprites(i);
            // Targets without a list, or whose list is shorter than the state index, keep their
            // current sprite.
            if (sprites != null && index < sprites.Count)
                targetImages[i].sprite = sprites[index];
        }
    }

    List<Sprite> GetSprites(int imgIndex)
    {
        switch (imgIndex)
        {
            // The target's position picks the list, so targets beyond the three mapped positions
            // are never changed.
            case (int)UIButtonImageType.Image1:
                return Image1SpriteSwap;
            case (int)UIButtonImageType.Image2:
                return Image2SpriteSwap;
            case (int)UIButtonImageType.Image3:
                return Image3SpriteSwap;
        }
        return null;
    }
}
