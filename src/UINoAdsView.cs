using CitrusFramework;

/// <summary>
/// The remove-ads offer after a win: its button closes it and opens the coin shop.
/// </summary>
public class UINoAdsView : UIMoveAnimationView
{
    public void OpenShop()
    {
        Close();
        CitrusEventManager.instance.Raise(new ShowDiamondEvent(false));
    }
}
