/*
 * Static UI helpers. They load sprites from Resources by item, ally or UI name and map puzzle
 * target types to sprite names, paths and counter shapes. They also compare two textures cheaply
 * and build a sprite from encoded image bytes. Several loaders read the Icon path from the data
 * managers, so those managers must return an entry for the id they are given.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WelnetoFramework;
using DG.Tweening;
using JsonFx.Json;

public class UIUtilityManager
{
    /// <summary>
    /// Ids of 0 or below get the locked placeholder. Any other id loads the Icon path of the item
    /// GetItem returns.
    /// </summary>
    public static Sprite GetItemImage(int id)
    {
        // none image
        if (id <= 0)
        {
            return Resources.Load<Sprite>("item/item_locked");
        }

		GameDataItem gameItem = GameItemManager.Instance.GetItem(id);
		return Resources.Load<Sprite>(gameItem.Icon);
	}
	/// <summary>
	/// Delegates to GetAllyImage, so character ids are looked up as ally ids.
	/// </summary>
	public static Sprite GetCharacterImage(int id)
	{
		
		return GetAllyImage (id);
		
	}
	/// <summary>
	/// Loads the Icon of the ally that LoadAlly returns for this id.
	/// </summary>
	public static Sprite GetAllyImage(int id)
	{
		
		GameDataCharacterAlly gameItem = GameSkillManager.Instance.LoadAlly (id);
		return Resources.Load<Sprite>(gameItem.Icon);
		
	}
	/// <summary>
	/// Whatever the id, returns the icon of item 301.
	/// </summary>
	public static Sprite GetSkillImage(int id)

	{
		
		GameDataItem gameItem = GameItemManager.Instance.GetItem (301);    
		return Resources.Load<Sprite>(gameItem.Icon);
		
	}
	/// <summary>
	/// Whatever the id, returns the icon of item 302.
	/// </summary>
	public static Sprite GetQuestImage(int id)
	{
		GameDataItem gameItem = GameItemManager.Instance.GetItem (302);    
		return Resources.Load<Sprite>(gameItem.Icon);
	}

    public static Sprite GetPlayerIcon(int iconId)
    {
        return null;
    }

    /// <summary>
    /// The path is relative to a Resources folder under UI/, and a sprite that does not exist there
    /// comes back as null from Resources.Load.
    /// </summary>
    public static Sprite GetUIImage(string name)
    {
        string path = "UI/" + name;
        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// True loads UI/common/right; false loads UI/common/wrong.
    /// </summary>
    public static Sprite GetUICheckImage(bool b)
    {
        return GetUIImage("common/" + (!b?"wrong":"right"));
    }

    /// <summary>
    /// Builds one sprite per id, in order, so non-positive ids become locked placeholders, then
    /// hands the list to UIUtility.SetChildrenImage for the node's children.
    /// </summary>
    public static void SetChildrenItemImage(Transform node, List<int> ids)
    {
        List<Sprite> list = new List<Sprite>();

        for (int i = 0; i < ids.Count; i++)
        {
            list.Add(GetItemImage(ids[i]));
        }

        UIUtility.SetChildrenImage(node, list);
    }

    /// <summary>
    /// Maps each target type to a sprite name that GetPicPath places under Puzzle/. Most names are
    /// PuzzleNode plus a variant. A few use other forms, such as CharacterMole, Sun or the
    /// PuzzleState subfolder for Jam. Spice variants are numbered one lower than their type, so
    /// Spice2 uses PuzzleNodeSpice1.
    /// </summary>
    public static string GetPicName(GameMain.TargetType type,int targetId)
    {
        string picName = null;

        switch (type)
        {
            case GameMain.TargetType.Blue:
                picName = "PuzzleNodeNormalBlue";
                break;
            case GameMain.TargetType.AutoBlue:
                picName = "PuzzleNodeComboBlue";
                break;
            case GameMain.TargetType.Red:
                picName = "PuzzleNodeNormalRed";
                break;
            case GameMain.TargetType.AutoRed:
                picName = "PuzzleNodeComboRed";
                break;
            case GameMain.TargetType.Yellow:
                picName = "PuzzleNodeNormalYellow";
                break;
            case GameMain.TargetType.AutoYellow:
                picName = "PuzzleNodeComboYellow";
                break;
            case GameMain.TargetType.Orange:
                picName = "PuzzleNodeNormalOrange";
                break;
            case GameMain.TargetType.AutoOrange:
                picName = "PuzzleNodeComboOrange";
                break;
            case GameMain.TargetType.Purple:
                picName = "PuzzleNodeNormalPurple";
                break;
            case GameMain.TargetType.AutoPurple:
                picName = "PuzzleNodeComboPurple";
                break;
            case GameMain.TargetType.Green:
                picName = "PuzzleNodeNormalGreen";
                break;
            case GameMain.TargetType.AutoGreen:
                picName = "PuzzleNodeComboGreen";
                break;
            case GameMain.TargetType.AutoUniversal:
                picName = "PuzzleNodeComboUniversal";
                break;
            case GameMain.TargetType.Spice:
                picName = "PuzzleNodeSpice";
                break;
            case GameMain.TargetType.Spice2:
                picName = "PuzzleNodeSpice1";
                break;
            case GameMain.TargetType.Spice3:
                picName = "PuzzleNodeSpice2";
                break;
            case GameMain.TargetType.Spice4:
                picName = "PuzzleNodeSpice3";
                break;
            case GameMain.TargetType.Egg:
                picName = "PuzzleNodeEgg";
                break;
            case GameMain.TargetType.ColorBalloon:
                picName = "PuzzleNodeBalloonColor";
                break;
            case GameMain.TargetType.PropBlocker:
                picName = "PuzzleNodePropBlocker";
                break;
            case GameMain.TargetType.WrappedCombo:
                picName = "PuzzleNodePopToComboRed";
                break;
            case GameMain.TargetType.Cake:
                picName = "PuzzleNodeCake";
                break;
            case GameMain.TargetType.Dirty:
                picName = "PuzzleObstacleDirtyTarget";
                break;
            case GameMain.TargetType.Ice:
                picName = "PuzzleNodeIce";
                break;
            case GameMain.TargetType.Chocolate:
                picName = "PuzzleNodeChocolate";
                break;
            case GameMain.TargetType.Pig:
                picName = "PuzzleNodePig";
                break;
            case GameMain.TargetType.ColoredCake:
                picName = "PuzzleNodeCakeBlue";
                break;
            case GameMain.TargetType.Calabash:
                picName = "PuzzleNodeCalabashBlue";
                break;
            case GameMain.TargetType.Mole:
                picName = "CharacterMole";
                break;
            case GameMain.TargetType.Elephant:
                picName = "CharacterElephant";
                break;
            case GameMain.TargetType.Plant:
                picName = "PuzzleNodePlant";
                break;
            case GameMain.TargetType.EggHouse:
                picName = "PuzzleNodeGenerator";
                break;
            case GameMain.TargetType.MagicBall:
                picName = "PuzzleNodeMagicBallColor";
                break;
            case GameMain.TargetType.Jam:
                // The subfolder carries into the path, giving Puzzle/PuzzleState/Jam.
                picName = "PuzzleState/Jam";
                break;
            case GameMain.TargetType.ItemHV:
                picName = "PuzzleNodeItemLine1";
                break;
            case GameMain.TargetType.ItemArea:
                picName = "PuzzleNodeItemArea3";
                break;
            case GameMain.TargetType.ItemAll:
                picName = "PuzzleNodeItemAllBlue";
                break;
            case GameMain.TargetType.LockedPig:
                picName = "PuzzleNodePigLocked";
                break;
            case GameMain.TargetType.SnowMan:
                picName = "PuzzleNodeSnowMan";
                break;
            case GameMain.TargetType.TargetRocket:
                picName = "PuzzleNodeBigRocket";
                break;
            case GameMain.TargetType.Owl:
                picName = "PuzzleNodeOwl";
                break;
            case GameMain.TargetType.DropCake:
                picName = "PuzzleNodeDropCake";
                break;
            case GameMain.TargetType.Balloon:
                picName = "PuzzleNodeBalloon";
                break;
            case GameMain.TargetType.Sun:
                picName = "Sun";
                break;
            case GameMain.TargetType.Amber:
                picName = "PuzzleNodeAmber";
                break;
            default:
                // Types not listed here give null, and GetPicPath turns that into a null path.
                picName = null;
                break;
        }


        return picName;

    }

    public static string GetPicPath(GameMain.TargetType type, int targetId)
    {
        // For Blue this gives Puzzle/PuzzleNodeNormalBlue; a null or empty name gives null rather
        // than a bare Puzzle/ prefix.
        string picName = GetPicName(type,targetId);


        if(string.IsNullOrEmpty(picName))
        {
            return null;
        }
        else{
            return "Puzzle/" + picName;
        }
    }


	//shadow type of target
	public static PuzzleCounter.PuzzleCounterType GetShadow(GameMain.TargetType type)
	{
		// Round for ItemArea, Egg, AutoUniversal and Jam; None for ItemHV, Elephant and Sun;
		// Rocket for TargetRocket; Bubble for Dirty; Square for every other type.
		if(type == GameMain.TargetType.ItemArea || type == GameMain.TargetType.Egg || type == GameMain.TargetType.AutoUniversal 
			|| type == GameMain.TargetType.Jam)
		{
			return PuzzleCounter.PuzzleCounterType.Round;
		}
		else if(type == GameMain.TargetType.ItemHV || type == GameMain.TargetType.Elephant || type == GameMain.TargetType.Sun)
		{
			return PuzzleCounter.PuzzleCounterType.None;
		}
		else if(type == GameMain.TargetType.TargetRocket)
		{
			return PuzzleCounter.PuzzleCounterType.Rocket;
		}
        else if (type == GameMain.TargetType.Dirty)
        {
            return PuzzleCounter.PuzzleCounterType.Bubble;
        }
		else{
			return PuzzleCounter.PuzzleCounterType.Square;
		}
	}

    public static bool IsSamePicture(Texture2D a, Texture2D b)
    {
        // Compares sizes, then only the first row and the first column of pixels. Two textures
        // that match there count as the same even if inner pixels differ, and GetPixel needs both
        // textures to be readable.
        bool bSame = (a.width == b.width && a.height == b.height);

        if (bSame)
        {
            for (int i = 0; i < a.width; i++)
            {
                Color ca = a.GetPixel(i, 0);
                if (!ca.Equals(b.GetPixel(i, 0)))
                {
                    // Returns at the first mismatch, so the column pass is skipped.
                    return bSame = false;         
                }
            }

            for (int i = 0; i < a.height; i++)
            {
                if (!a.GetPixel(0, i).Equals(b.GetPixel(0, i)))
                {
                    return bSame = false;
                }
            }
        }

        return bSame;
    }

    public static Sprite GetUserSprite(List<byte> icon)
    {
        // reconstruct image object
        Texture2D texture = new Texture2D(240,240);
        // LoadImage resizes the texture to the size of the encoded image, so the rect below uses
        // the loaded width and height, not 240.
        texture.LoadImage(icon.ToArray());
		var rect = new Rect(new Vector2(0.0f, 0.0f), new Vector2(texture.width, texture.height));
        // The pivot sits at the centre of the sprite.
        var pivot = Vector2.one / 2;
        return Sprite.Create(texture, rect, pivot);
    }
}
