using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CitrusFramework;

/// <summary>
/// One cell of the coin shop: a coin pack (coins, price, unlimited-lives mark) bought through the
/// store. The weekly card cell only drops the pack marks; its button opens the weekly card offer
/// of the shop (UIDiamondView.OnPressQuestionMark).
/// </summary>
public class UIDiamondCell : MonoBehaviour
{
    // Coin pack n (from 1) is sold under this prefix plus n.
    const string ProductPrefix = "com.keplerlite.diamond";

    public Text diamondLabel;
    public Text priceLabel;
    public GameObject unlimitedMark;

    GameDataDiamond mData;

    public void UpdateInformation(int index, UIMoveAnimationView shop)
    {
        mData = GameDiamondManager.Instance.GetDiamondDataByItemId(ProductPrefix + (index + 1));
        diamondLabel.text = mData.diamondInformation.Diamond.ToString();
        unlimitedMark.SetActive(mData.diamondInformation.Unlimited == 1);
        Product product = Singleton<NetworkHost>.Instance.iapController.GetProductById(mData.ProductId);
        if (product != null && product.metadata != null && product.metadata.localizedPriceString != null)
        {
            priceLabel.text = product.metadata.localizedPriceString;
        }
        else
        {
            priceLabel.text = "$" + mData.diamondInformation.Price;
        }
    }

    public void SetSpecialDiamondCell(UIMoveAnimationView shop)
    {
        mData = null;
        unlimitedMark.SetActive(false);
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
