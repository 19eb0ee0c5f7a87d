using UnityEngine;

/// <summary>
/// The item shop: a shop item's detail opens the buy view, whose first three children show the
/// item's name, coin cost and item count.
/// </summary>
public class GameShopMain : MonoBehaviour
{
    public Transform root;

    private static GameShopMain mSelf;
    public static GameShopMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = GameObject.FindObjectOfType<GameShopMain>();
            }
            return mSelf;
        }
    }

    GameObject _buyItemsView;
    private GameObject BuyItemsView
    {
        get
        {
            if (_buyItemsView == null)
            {
                GameObject obj = GameAssetManager.LoadGameObject("UI/Menu/BuyItemsView", false);
                _buyItemsView = obj;
                TransformUtility.SetParent(obj.transform, root, false);
                obj.SetActive(false);
            }
            return _buyItemsView;
        }
    }

    public void ShowBuyItemsView(UIShopItem item)
    {
        GameObject view = BuyItemsView;
        UIUtility.SetText(view.transform.GetChild(0), item.shopData.Name);
        UIUtility.SetText(view.transform.GetChild(1), item.shopData.CostCount, false);
        UIUtility.SetText(view.transform.GetChild(2), item.shopData.Item_count[0], false);
        view.GetComponent<UIMoveAnimationView>().Show();
    }
}
