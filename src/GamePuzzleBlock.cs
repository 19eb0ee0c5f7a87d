using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// View of one board cell: the cell image, its edge, the dirt mark and the teleport role. It links
/// back to its model block.
/// </summary>
public class GamePuzzleBlock : MonoBehaviour
{
    public enum Telepot
    {
        None = 0,
        In = 1,
        Out = 2,
    }

    [HideInInspector]
    public PuzzleBlockInstance BlockInstance;
    [HideInInspector]
    public Telepot TelepotState = Telepot.None;

    [SerializeField]
    private Image Edge;
    [SerializeField]
    private GameObject Dirty;

    private bool mDirty = false;

    /// <summary>
    /// Puts dirt on a valid cell; a cell that is already dirty or is a hole stays as it is.
    /// </summary>
    public void CreateDirty()
    {
        if (mDirty || BlockInstance == null || BlockInstance.InvalidBlock)
        {
            return;
        }
        mDirty = true;
        Dirty.SetActive(true);
    }

    /// <summary>
    /// Called when a piece on this cell pops (PuzzleBlockInstance.PostPopNode). Clears the dirt of
    /// this cell, if any: the dirt target is pre-counted, the mark flies to the
    /// dirt counter and the counter counts it on arrival (at once when the level has no such
    /// counter).
    /// </summary>
    public void RemoveDirty()
    {
        if (!mDirty)
        {
            return;
        }
        mDirty = false;
        GameMain main = GameMain.Instance;
        main.PreDirtyDropOut();
        PuzzleBlockInstance block = BlockInstance;
        Vector3 pos;
        if (main.GetDirtyTargetPosition(out pos))
        {
            GameObject mark = Instantiate(Dirty);
            mark.transform.SetParent(Dirty.transform.parent, false);
            mark.transform.localPosition = Dirty.transform.localPosition;
            main.FlyToTarget(pos, mark.transform, delegate
            {
                Destroy(mark);
                main.OnDirtyPopped(block);
            });
        }
        else
        {
            main.OnDirtyPopped(block);
        }
        Dirty.SetActive(false);
    }

    /// <summary>
    /// Shows the edge sprite, or hides the edge when the cell has no open side or is a hole.
    /// </summary>
    public void SetEdge(Sprite sprite, bool show)
    {
        Edge.gameObject.SetActive(show);
        if (show)
        {
            Edge.sprite = sprite;
        }
    }
}
