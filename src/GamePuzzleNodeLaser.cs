/*
 * Drives a laser node whose HitPoint doubles as a firing direction: Reset turns or mirrors the
 * Rotation child to face that way, and DoPop fires along it. DoPop walks the grid one block at a
 * time from the laser's own block. It passes over empty blocks, locked nodes, lasers, items and
 * normal nodes it cannot pop, and it stops at the grid edge, at an impassable invalid block or at
 * any other node. Each idle, poppable, non-combo normal node on the way is locked and, after a
 * delay proportional to its distance, executes a forced key built from its value with the combo
 * flag set. The laser's sound, animation and trail run only if something was hit, and its FSM then
 * returns to idle.
 */
using CitrusFramework;
using UnityEngine;
using static PuzzleScene;

public class GamePuzzleNodeLaser : GamePuzzleNode
{
    [SerializeField]
    private Transform Rotation;
    [SerializeField]
    private ParticleSystem Trail;
    [SerializeField]
    private float StepDelay = 0.1f;

    protected override void ResetSize()
    {
        TransformUtility.FullInGridCell(transform as RectTransform);
    }

    public override void Reset()
    {
        base.Reset();
        // 0:None  1:Up 2:Down 3:Left 4:Right.
        switch (NodeInstance.HitPoint)
        {
            case 1:
                Rotation.localRotation = Quaternion.Euler(0, 0, -90);
                Rotation.localScale = new Vector3(1, 1, 1);
                break;
            case 2:
                Rotation.localRotation = Quaternion.Euler(0, 0, 90);
                Rotation.localScale = new Vector3(1, 1, 1);
                break;
            case 3:
                Rotation.localRotation = Quaternion.Euler(0, 0, 0);
                Rotation.localScale = new Vector3(1, 1, 1);
                break;
            // Right reuses the Left angle but mirrors x, which points the art the other way
            // without the vertical flip a 180 degree turn would give; a HitPoint outside 1-4
            // leaves Rotation as it was.
            case 4:
                Rotation.localRotation = Quaternion.Euler(0, 0, 0);
                Rotation.localScale = new Vector3(-1, 1, 1);
                break;
        }
    }

    public override void DoPop()
    {
        // Any HitPoint other than 1-4 leaves dir at None, so no walk happens, bHit stays false and
        // the node goes straight back to idle.
        PuzzleDir dir = PuzzleDir.None;
        switch (NodeInstance.HitPoint)
        {
            case 1:
                dir = PuzzleDir.Up;
                break;
            case 2:
                dir = PuzzleDir.Down;
                break;
            case 3:
                dir = PuzzleDir.Left;
                break;
            case 4:
                dir = PuzzleDir.Right;
                break;
        }

        bool bHit = false;
        bool bInGrid = true;
        // Counts every block stepped onto, empty ones included, so it measures distance for the
        // timers.
        int counter = 0;
        if (dir != PuzzleDir.None)
        {
            var neighbour = NodeInstance.StayingBlock.GetCoordNeighbour(dir) as PuzzleBlockInstance;
            while (true)
            {
                counter += 1;
                // 如果出界了/障碍物/结束
                if (neighbour == null)
                {
                    bInGrid = false;
                    break;
                }
                // An invalid block that can be passed is treated like any other block and its node
                // is still examined.
                if (neighbour.InvalidBlock && !neighbour.CanPass)
                {
                    break;
                }

                var node = neighbour.StayingNode;
                // 没有Node
                if (node == null)
                {
                    neighbour = neighbour.GetCoordNeighbour(dir) as PuzzleBlockInstance;
                    continue;
                }

                // The walk advances before the state checks so each continue below moves on;
                // without this it would re-examine the same block forever.
                neighbour = neighbour.GetCoordNeighbour(dir) as PuzzleBlockInstance;

                // 有Node并且没有locked
                // 如果有普通“可爆炸”的Node，爆掉
                if (node.IsInState(GamePuzzleNodeFSM.StateUniqueId.Locked))
                {
                    continue;
                }
                // 如果是普通的node
                if (node.IsNormalNode() && node.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle))
                {
                    // 如果node不是combo, 且可以使用
                    if (!node.IsComboNode() && node.CanBePopped())
                    {
                        // The loop does not break after a hit, so one shot can key several nodes
                        // in the same line.
                        bHit = true;
                        node.Lock();
                        var nodeKey = new PuzzleNodeInstance.NodeKey();
                        nodeKey.Force = true;
                        nodeKey.SourceBlocks.Add(NodeInstance);
                        nodeKey.Prop.Value = node.Value;
                        nodeKey.Prop.Combo = true;
                        nodeKey.GeneratingEff = "FX_ExchangeCombo";

                        // node and nodeKey are declared inside the loop body, so each timer
                        // closure gets its own pair, while the delay is computed now from the
                        // current counter.
                        UnityTimer.Start(GameMain.Instance, counter * StepDelay, () =>
                        {
                            // bomb.
                            node.UnLock();
                            node.StayingBlock.ExecuteKey(nodeKey);
                        });

                    }
                    else
                    {
                        // 是不会被爆炸的阻碍，但可以穿过.
                        continue;
                    }
                }
                // 如果是激光
                else if (node.Type == PuzzleNodeInstance.NodeType.Laser)
                {
                    // 是不会被爆炸的阻碍，但可以穿过.
                    continue;
                }
                else if (node.IsItemNode())
                {
                    // 其他item. 
                    continue;
                }
                else
                {
                    break;
                }
            }
        }
        if (bHit)
        {
            GameSoundManager.Instance.Play(SFXEliminating, 0.1f, priority: GameSoundManager.SFXPriority.Kickable);
            var ani = GetComponent<Animator>();
            ani.SetTrigger("Launch");
            Trail.Play();
            // When the walk stopped inside the grid, the trail ends with the impact effect at the
            // stopping distance; when it ran off the edge, the trail just stops after 1 s.
            if (bInGrid)
            {
                UnityTimer.Start(GameMain.Instance, this.StepDelay * counter, () =>
                {
                    Trail.Stop();
                    GameUtility.PlayPooledAuto("FX_Laserbomb", GameMain.Instance.GetPopEffLayer("FX_Laserbomb"), transform.GetChild(0).GetChild(0).position, Vector3.one, Quaternion.identity);
                    ani.SetTrigger("Stop");
                });
            }
            else
            {
                UnityTimer.Start(GameMain.Instance, 1, () =>
                {
                    Trail.Stop();
                });
            }
        }
        // 没有打到，不会执行itemnodepop的流程.
        if (!bHit)
        {
            this.FSM.DoIdle();
        }
        else
        {
            // After a hit, idle follows on a fixed 1 s timer, however far the beam went.
            UnityTimer.Start(GameMain.Instance, 1.0f, () =>
            {
                this.FSM.DoIdle();
            });
        }
    }
}
