using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hammer under the level's HUD: a screen picker that pops the one piece the player picks.
/// With no hammer left (and no free hammer) a tap opens the view that buys hammers.
/// </summary>
public class PuzzleItemItem : MonoBehaviour, GameMain.ScreenPicker
{
    private const int HammerId = 401;

    [HideInInspector]
    public bool bCanUse;

    [SerializeField]
    private Text CountText;

    void Update()
    {
        if (GameMain.Instance == null)
        {
            return;
        }
        int count = UserItemManager.Instance.GetCount(HammerId);
        bCanUse = GameMain.Instance.bFreeHammer || count > 0;
        CountText.text = GameMain.Instance.bFreeHammer ? "Free" : count.ToString();
    }

    /// <summary>
    /// A tap while picking cancels the pick; otherwise, when the player may act, it starts picking
    /// or offers hammers for coins.
    /// </summary>
    public void OnClick()
    {
        GameMain main = GameMain.Instance;
        if (main.IsPicking())
        {
            main.EndPicking(this);
            return;
        }
        if (!main.CanPlayerClick())
        {
            return;
        }
        if (main.bFreeHammer || UserItemManager.Instance.GetCount(HammerId) > 0)
        {
            main.StartPicking(this);
        }
        else
        {
            main.battleItemView.UpdateInformation(HammerId);
            main.battleItemView.Show();
        }
    }

    /// <summary>
    /// Pops the picked piece alone (a group of one, with the HUD item's method) and spends the free
    /// hammer or one hammer. Pieces that block items, and pieces that cannot pop now, are refused.
    /// </summary>
    public bool OnPickNode(PuzzleNodeInstance node)
    {
        if (node == null || node.StayingBlock == null || node.CanBlockProp())
        {
            return false;
        }
        PuzzlePoppingMethod method = new PuzzlePoppingMethod(1, node.Value, PuzzleNodeInstance.NodeType.None, PuzzlePoppingMethod.ElimitateType.PuzzleItem);
        if (!node.CanPop(method))
        {
            return false;
        }
        GameMain main = GameMain.Instance;
        PuzzlePopGroup group = new PuzzlePopGroup(node.StayingBlock, 1, PuzzlePoppingMethod.ElimitateType.PuzzleItem, node.Value);
        group.PopList.Add(node);
        group.Pop(true);
        if (main.bFreeHammer)
        {
            main.bFreeHammer = false;
        }
        else
        {
            UserItemManager.Instance.TryRemoveItem(HammerId, 1);
        }
        main.AddHammerUseCount();
        main.UseBattleItem();
        main.EndPicking(this);
        CitrusEventManager.instance.Raise(new UpdateBattleItemEvent(HammerId));
        CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
        Singleton<NetworkHost>.Instance.UploadAllUserData();
        return true;
    }

    public bool DarkOnPanOrNode()
    {
        return true;
    }
}
