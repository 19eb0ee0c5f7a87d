/*
 * Declares the messages passed over the CitrusEventManager bus, plus two raised on the Welneto
 * bus; each message is a class, and its type is what listeners subscribe to. A listener registers
 * a handler per type, as GameMenuMain does in OnEnable, and removes it again, as GameMenuMain does
 * in OnDisable. A sender raises a new instance, as UnlockNextWorld does. Events with fields set
 * them in their constructor, so a listener reads exactly what the sender passed. The map scene
 * answers ShowMessageEvent, ShowRewardEvent, ShowAskForStaminaEvent, ShowDiamondEvent,
 * ShowFeedbackEvent and BlockUserInput by opening its popups or locking its screen.
 */
using System.Collections.Generic;
using CitrusFramework;
using WelnetoFramework;

// The game's events that carry nothing but their type.
public class AdCoinShopFinishEvent : CitrusGameEvent
{
}

public class AdRestoreLifeEarlyFinishEvent : CitrusGameEvent
{
}

public class AdRestoreLifeFinishEvent : CitrusGameEvent
{
}

public class ConfirmationCloseEvent : CitrusGameEvent
{
}

public class DiamondViewPostCloseEvent : CitrusGameEvent
{
}

public class FacebookLogInEvent : CitrusGameEvent
{
}

public class FacebookLogOutEvent : CitrusGameEvent
{
}

public class FinishPurchaseEvent : CitrusGameEvent
{
}

public class FreeSkinVideoEvent : CitrusGameEvent
{
}

public class GoldViewPostCloseEvent : CitrusGameEvent
{
}

public class PurchaseDavinciPackEvent : CitrusGameEvent
{
}

public class ResetLottoryEvent : CitrusGameEvent
{
}

public class ResourceUpdateEvent : CitrusGameEvent
{
}

public class RestoreLifePostCloseEvent : CitrusGameEvent
{
}

public class ShowAchievementEvent : CitrusGameEvent
{
}

public class ShowAskForStaminaEvent : CitrusGameEvent
{
}

public class ShowElementDetailEvent : CitrusGameEvent
{
}

public class ShowFaceBookLikeButtonEvent : CitrusGameEvent
{
}

public class ShowFeedbackEvent : CitrusGameEvent
{
}

public class ShowFreeSkinEvent : CitrusGameEvent
{
}

public class ShowGoldEvent : CitrusGameEvent
{
}

public class ShowNoStaminaEvent : CitrusGameEvent
{
}

public class ShowSendStaminaEvent : CitrusGameEvent
{
}

public class StartPurchaseEvent : CitrusGameEvent
{
}

public class ThemeUpdateEvent : CitrusGameEvent
{
}

public class UnloadCharacterEvent : CitrusGameEvent
{
}

public class UpdateMailEvent : CitrusGameEvent
{
}

public class UpdatePackCellEvent : CitrusGameEvent
{
}

public class UpdateTicketEvent : CitrusGameEvent
{
}

// Raised on the Weleneto bus by the tutorial.
public class TutorialShowEvent : WelnetoGameEvent
{
}

public class TutorialTextEndEvent : WelnetoGameEvent
{
}

/// <summary>
/// Shows or hides the input shield; bImage shows its visible children.
/// </summary>
public class BlockUserInput : CitrusGameEvent
{
    public bool bBlockInput;
    public bool bImage;

    /// <summary>
    /// The map scene copies bBlockInput into GameMenuMain.bLockScreen, which makes
    /// crProcessWindowPostClose stop early while it is set; image defaults to false, so
    /// BlockUserInput(true) blocks input without showing the shield's visible children.
    /// </summary>
    public BlockUserInput(bool block, bool image = false)
    {
        bBlockInput = block;
        bImage = image;
    }
}

public class DiamondPurchaseSucceedEvent : CitrusGameEvent
{
    public bool bUnlimited;
    public int purchasePrice;

    public DiamondPurchaseSucceedEvent(bool unlimited, int price)
    {
        bUnlimited = unlimited;
        purchasePrice = price;
    }
}

public class HideFaceBookLikeButtonEvent : CitrusGameEvent
{
    public int index;

    public HideFaceBookLikeButtonEvent(int index)
    {
        this.index = index;
    }
}

public class OverlayUpdateEvent : CitrusGameEvent
{
    public int changeValue;

    public OverlayUpdateEvent(int change)
    {
        changeValue = change;
    }
}

public class UpdatePopupLayerCount : CitrusGameEvent
{
    public int changeValue;

    public UpdatePopupLayerCount(int change)
    {
        changeValue = change;
    }
}

/// <summary>
/// Asks for the coin shop; bStarterPack is true when the starter-pack trigger asks.
/// </summary>
public class ShowDiamondEvent : CitrusGameEvent
{
    public bool bStarterPack;

    /// <summary>
    /// GameMenuMain's handler opens the coin shop without reading this flag, so on the map a
    /// starter-pack request opens the same shop as any other.
    /// </summary>
    public ShowDiamondEvent(bool starterPack)
    {
        bStarterPack = starterPack;
    }
}

/// <summary>
/// A message term, with an optional extra text shown beside it.
/// </summary>
public class ShowMessageEvent : CitrusGameEvent
{
    public string message;
    public string extra;

    /// <summary>
    /// extra defaults to null; the map scene passes message and extra unchanged to
    /// UICommonPopup.ShowText.
    /// </summary>
    public ShowMessageEvent(string message, string extra = null)
    {
        this.message = message;
        this.extra = extra;
    }
}

/// <summary>
/// Items to show as gained: one item and count, or parallel lists of ids and counts.
/// </summary>
public class ShowRewardEvent : CitrusGameEvent
{
    public List<int> ItemIds;
    public List<int> ItemCounts;

    /// <summary>
    /// Wraps the single item in one-element lists so listeners handle both forms alike:
    /// ShowRewardEvent(7, 3) gives ItemIds [7] and ItemCounts [3].
    /// </summary>
    public ShowRewardEvent(int itemId, int count)
    {
        ItemIds = new List<int> { itemId };
        ItemCounts = new List<int> { count };
    }

    /// <summary>
    /// Keeps the caller's lists themselves, not copies; ids and counts pair by index, the same
    /// layout as the GameDataLoginBonus and GameDataEvent rewards. The map scene hands both lists
    /// to UICommonPopup.ShowReward.
    /// </summary>
    public ShowRewardEvent(List<int> itemIds, List<int> counts)
    {
        ItemIds = itemIds;
        ItemCounts = counts;
    }
}

public class ShowThemeGainEvent : CitrusGameEvent
{
    public string themeName;

    public ShowThemeGainEvent(string name)
    {
        themeName = name;
    }
}

public class ThemeProgressEvent : CitrusGameEvent
{
    public string Name;

    public ThemeProgressEvent(string name)
    {
        Name = name;
    }
}

public class ThemeStatusEvent : CitrusGameEvent
{
    public string Name;

    public ThemeStatusEvent(string name)
    {
        Name = name;
    }
}

public class UpdateStarInfoEvent : CitrusGameEvent
{
    public int starCount;
    public bool bPostTreasure;

    public UpdateStarInfoEvent(int stars, bool postTreasure)
    {
        starCount = stars;
        bPostTreasure = postTreasure;
    }
}

namespace BattleCombat
{
    /// <summary>
    /// Unlike the other events this one sits in the BattleCombat namespace, so code outside it has
    /// to qualify the name or import that namespace to listen for it or raise it.
    /// </summary>
    public class MapRewardCollectEvent : CitrusGameEvent
    {
    }
}

public class ShowConfirmationEvent : CitrusGameEvent
{
    public string info;
    public Callback yesCallback;
    public UIConfirmation.Type type;

    public ShowConfirmationEvent(string info, Callback yesCallback, UIConfirmation.Type type)
    {
        this.info = info;
        this.yesCallback = yesCallback;
        this.type = type;
    }
}
