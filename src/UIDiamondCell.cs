using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CitrusFramework;

/// <summary>
/// One cell of the coin shop: a coin pack (coins, price, unlimited-lives mark) bought through the
/// store. The weekly card cell shows the card's coins of all seven days and its price; its button
/// opens the weekly card offer of the shop (UIDiamondView.OnPressQuestionMark).
/// </summary>
public class UIDiamondCell : MonoBehaviour
{
    // Coin pack n (from 1) is sold under this prefix plus n.
    const string ProductPrefix = "com.keplerlite.diamond";
    // The weekly card pays 25 coins a day for 7 days, for 2.99 dollars.
    const int CardCoins = 175;
    const float CardPrice = 2.99f;

    public Text diamondLabel;
    public Text priceLabel;
    public GameObject unlimitedMark;

    GameDataDiamond mData;

    public void UpdateInformation(int index, UIMoveAnimationView shop)
    {
        mData = GameDiamondManager.Instance.GetDiamondDataByItemId(ProductPrefix + (index + 1));
        diamondLabel.text = mData.diamondInformation.Diamond.ToString();
        unlimitedMark.SetActive(mData.diamondInformation.Unlimited == 1);
        ShowPrice(mData.ProductId, mData.diamondInformation.Price);
    }

    public void SetSpecialDiamondCell(UIMoveAnimationView shop)
    {
        mData = null;
        unlimitedMark.SetActive(false);
        diamondLabel.text = CardCoins.ToString();
        ShowPrice(UnityIAPController.WeeklyCardProductId, CardPrice);
    }

    // The store's price text when it has one, else the game's own price.
    void ShowPrice(string productId, float price)
    {
        Product product = Singleton<NetworkHost>.Instance.iapController.GetProductById(productId);
        if (product != null)
        {
            priceLabel.text = product.metadata.localizedPriceString;
        }
        else
        {
            priceLabel.text = "$" + price;
        }
    }

    public void OnPurchase()
    {
        if (mData == null)
        {
            return;
        }
        Singleton<NetworkHost>.Instance.iapController.ProcessPayment(mData.diamondInformation.Price, mData.ProductId, mData.diamondInformation.Diamond);
    }
}
