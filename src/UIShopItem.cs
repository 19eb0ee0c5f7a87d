/*
 * Fills one shop entry's images and texts from a GameDataShop record, and when tapped hands this
 * component to the shop's buy view.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using DG.Tweening;
using CitrusFramework;

public class UIShopItem:MonoBehaviourEx
{
	public Image icon;
	public Image bgImg;
	public Image tipLeftImg;
	public Image tipRightImg;
	public Image costImg;
	public Transform itemGrid;
	public Transform nameText;
	public Transform costText;
	public Transform itemCountText;
	public Transform discountText;
	public GameObject discountGroup;

	int id;

	int leftLimite;

	public GameDataShop shopData;

	public int GetLeftLimite()
	{
		return leftLimite;
	}

	public void SetShopItem (GameDataShop shop)
	{
		icon.sprite = GameAssetManager.LoadSprite (shop.Icon);
		bgImg.sprite = GameAssetManager.LoadSprite (shop.BgPic);
		// Tip sprites are replaced only when a picture name is given. Otherwise the image keeps
		// whatever sprite it already had.
		if (!string.IsNullOrEmpty (shop.LeftTipPic)) {
			tipLeftImg.sprite = GameAssetManager.LoadSprite (shop.LeftTipPic);
		}
		if (!string.IsNullOrEmpty (shop.RightTipPic)) {
			tipRightImg.sprite = GameAssetManager.LoadSprite (shop.RightTipPic);
		}

		UIUtility.SetText (nameText, shop.Name);
		UIUtility.SetText (costText, shop.CostCount, false);
		// Only the first Item_count entry is shown as the item count.
		UIUtility.SetText (itemCountText, shop.Item_count [0], false);
		// A discount of zero or more shows the discount group; for example, 0 shows it with 0. Any
		// negative value hides the group.
		if (shop.Discount >= 0) {
			discountGroup.SetActive (true);
			UIUtility.SetText (discountText, shop.Discount, false);
		} else {
			discountGroup.SetActive (false);
		}
	}

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void OnShowDetail ()
	{
		GameShopMain.Instance.ShowBuyItemsView(this);
	}
}
