/*
 * Shows a plant node with hit points, whose artwork is chosen by item direction and whose segments
 * track its remaining hit points. Reset picks the vertical or horizontal child as the plant root.
 * DoPop plays a break effect on the segment for the current hit points before taking one, and
 * Update switches each segment between its two states each frame.
 */
using UnityEngine;
using static GameMain;

public class GamePuzzleNodePlant : GamePuzzleHPNode
{
    [SerializeField]
    private AudioClip SFXHPDown;

    private Transform mPlantTransform;

    /// <summary>
    /// Empty override: the base Start is not called.
    /// </summary>
    protected override void Start()
    {
        // 改成自动设置成grid cell大小.
    }

    public override void Reset()
    {
        base.Reset();
        GetComponent<UnityEngine.UI.Image>().enabled = false;

        // 判断方向.
        if (NodeInstance.Item == PuzzleNodeInstance.ItemType.V1)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(true);
            mPlantTransform = transform.GetChild(1);
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(1).gameObject.SetActive(false);
            mPlantTransform = transform.GetChild(0);
        }
    }

    public override void DoPop()
    {
        var FX = "FX_grouplightballbreak";

        var plantNode = NodeInstance as PuzzleNodePlant;
        // The effect plays at the segment for the hit points before damage is applied.
        GameUtility.PlayPooledAuto(FX, GameMain.Instance.GetPopEffLayer(FX), mPlantTransform.GetChild(plantNode.GetIndexFromHitPoint()).GetChild(0).position, Vector3.one, Quaternion.identity);
        GameSoundManager.Instance.Play(SFXHPDown, priority: GameSoundManager.SFXPriority.Kickable);
        NodeInstance.DoDamage(1);

        if (NodeInstance.HitPoint > 0)
        {
            this.FSM.DoIdle();
        }
        else
        {
            base.DoPop();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (NodeInstance != null)
        {
            var plantNode = NodeInstance as PuzzleNodePlant;
            int hpIndex = plantNode.GetIndexFromHitPoint();

            // Child 0 is left alone; every other segment shows its grandchild 1 only when it
            // matches the hit-point index, and grandchild 2 otherwise.
            for (int i = 0; i < mPlantTransform.childCount; i++)
            {
                if (i > 0)
                {
                    mPlantTransform.GetChild(i).GetChild(1).gameObject.SetActive(i == hpIndex);
                    mPlantTransform.GetChild(i).GetChild(2).gameObject.SetActive(i != hpIndex);
                }
            }
        }
    }

    protected override void ResetSize()
    {
        // The pivot is set to bottom centre after the node fills its cell.
        TransformUtility.FullInGridCell(transform as RectTransform);
        (this.transform as RectTransform).pivot = new Vector2(0.5f, 0);
    }
}
