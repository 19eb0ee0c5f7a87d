/*
 * Runs a mole node that starts with 2 hit points, comes out to steal nodes, and is injured for a
 * while after each hit. It is stepped through MoleGoGo. While the mole is healthy, every call
 * advances MoleActCounter, and once that passes MoleGo, Act locks the mole and its chosen targets
 * and, after a delay, sucks their nodes away. DoPop takes one hit point and zeroes both counters,
 * marking the mole injured; four further MoleGoGo calls restore full hit points, and a second hit
 * before then pops it. Update mirrors the counters onto the animator's IdlePower and the faint
 * marker each frame.
 */
using CitrusFramework;
using UnityTimer = CitrusFramework.UnityTimer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static PuzzleScene;
using static PuzzleNodePlant;
using static GameMain;

public class GamePuzzleNodeMole : GamePuzzleNode
{
    [SerializeField]
    private AudioClip SFXSuck;
    [SerializeField]
    private AudioClip SFXFaint;

    protected Animator mAnimator;
    [SerializeField]
    private GameObject Faint;

    /// <summary>
    /// Act fires once MoleActCounter exceeds this, i.e. on its fourth healthy step counting from 0.
    /// </summary>
    private const int MoleGo = 3;
    private const int MoleRecover = 4;
    /// <summary>
    /// Starting and restored HitPoint: one hit injures, two hits pop.
    /// </summary>
    private const int MoleHitPoint = 2;

    /// <summary>
    /// False after a MoleGoGo call that found the mole unpoppable; the next poppable call is then
    /// used up just to set it back.
    /// </summary>
    private bool bCanBePoppedLastTime = true;


    /// <summary>
    /// Starts at 1 after Reset, so the first Act comes after 3 healthy MoleGoGo calls (2, 3, 4 &gt;
    /// 3); after ResetActCounter sets it to 0, Act comes every 4 calls.
    /// </summary>
    public int MoleActCounter = 1;
    /// <summary>
    /// Steps since the last hit; below 4 means injured. The value 5 after Reset keeps a fresh mole
    /// healthy, and DoPop sets it to 0.
    /// </summary>
    private int MoleHittedCounter = 5;
    /// <summary>
    /// Last IdlePower seen while injured, used by Update to play the faint sound once per injury.
    /// </summary>
    private int mLastIdlePower = 1;

    public override void Reset()
    {
        base.Reset();
        this.mAnimator = GetComponentInChildren<Animator>(true);
        // The animator stays at zero scale for 0.1 s after Reset before being shown at full size.
        this.mAnimator.transform.localScale = Vector3.zero;
        UnityTimer.Start(GameMain.Instance, 0.1f, () =>
        {
            this.mAnimator.transform.localScale = Vector3.one;
        });
        this.mAnimator.SetInteger("Kind", GetKind());

        this.GetComponent<Image>().enabled = true;
        // The Image stays enabled but with alpha 0, so nothing is drawn from it.
        this.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        this.mAnimator.SetInteger("IdlePower", 1);
        Faint.SetActive(false);

        NodeInstance.HitPoint = MoleHitPoint;
        MoleActCounter = 1;
        MoleHittedCounter = 5;
        mLastIdlePower = 1;
    }

    public override void DoInit(Callback cb)
    {
        // cb runs on a fixed 1 s timer after OnLoadToScene.
        OnLoadToScene();
        UnityTimer.Start(GameMain.Instance, 1, () =>
        {
            cb.Invoke();
        });
    }

    // 地鼠从洞里出来.
    public void MoleGoGo()
    {
        // 地鼠在受伤.
        if (!NodeInstance.CanBePopped())
        {
            bCanBePoppedLastTime = false;
            return;
        }

        if (!bCanBePoppedLastTime)
        {
            // 一下子受了两击，前一击的重置状态可能会取消后续的重置，所以这里跳过一次操作.
            bCanBePoppedLastTime = true;
            return;
        }
        bCanBePoppedLastTime = true;

        // The increment comes before IsInjured, so the call that reaches 4 already counts as
        // healthy and also advances MoleActCounter; that call only restores hit points and never
        // acts.
        MoleHittedCounter += 1;

        if (!IsInjured())
            MoleActCounter += 1;

        /// 如果受伤顽强值为4，把地鼠的生命重置到2
        if (MoleHittedCounter == 4)
        {
            NodeInstance.HitPoint = MoleHitPoint;
            mLastIdlePower = 1;
        }
        else if (MoleActCounter > MoleGo)
        {
            Act();
            ResetActCounter();
        }
    }

    public virtual void ResetActCounter()
    {
        MoleActCounter = 0;
    }

    public virtual int GetKind()
    {
        return 1;
    }

    public bool IsInjured()
    {

        return MoleHittedCounter < 4;
    }

    protected override void Update()
    {
        base.Update();
        var mole = NodeInstance as PuzzleCharacterNodeMole;
        if (mole != null)
        {
            // An injured mole shows power 0; a healthy one shows its act counter.
            var power = !IsInjured() ? MoleActCounter : 0;
            this.mAnimator.SetInteger("IdlePower", power);
            this.Faint.SetActive(IsInjured());
            // On the first injured frame power is 0 and mLastIdlePower is 1 (set by Reset or
            // recovery), so the sound plays once and the stored 0 blocks repeats until the next
            // recovery.
            if (IsInjured() && power != mLastIdlePower)
            {
                GameSoundManager.Instance.Play(SFXFaint, priority: GameSoundManager.SFXPriority.Kickable);
                mLastIdlePower = power;
            }
        }
    }

    public override void DoPop()
    {
        // With 2 hit points, the first hit leaves 1 and returns to idle injured; a second hit
        // before recovery reaches 0 and pops.
        if (NodeInstance.HitPoint > 0)
        {
            NodeInstance.DoDamage(1);
            MoleHittedCounter = 0;
            MoleActCounter = 0;
            if (NodeInstance.HitPoint <= 0)
            {
                // Any negative result is clamped to 0 before the base pop.
                NodeInstance.HitPoint = 0;
                base.DoPop();
            }
            else
            {
                this.FSM.DoIdle();
            }
        }
    }

    protected override void ResetSize()
    {
        base.ResetSize();
        (this.transform as RectTransform).sizeDelta = new Vector2(16 * 1, 18 * 2);
    }

    private void StealFromBlock(PuzzleBlockInstance block)
    {
        GameSoundManager.Instance.Play(SFXSuck, priority: GameSoundManager.SFXPriority.Kickable);
        var sceneNode = block.StayingNode.SceneNode;
        // The target is 100 units above the mole's local position, converted to world space
        // through the parent; once the suck finishes, the node is unlocked and then killed.
        sceneNode.SuckedTo(transform.parent.TransformPoint(transform.localPosition + new Vector3(0, 100, 0)), 2, 1, 0.6f, () =>
        {
            block.StayingNode.UnLock();
            block.StayingNode.Die();
        });

    }
    public virtual void MoleActEnd()
    {

    }

    public virtual void MoleOut()
    {
        ((NodeInstance.StayingBlock.SceneBlock) as GamePuzzleBlockMoleHole).MoleDie();
    }

    public virtual void MoleEnd()
    {
        NodeInstance.UnLock();
        NodeInstance.Die();
    }

    public virtual int GetStealCount()
    {
        return 1;
    }

    public override void Act()
    {
        // The mole is locked first, then each target as it is picked, so all are locked before the
        // 0.6 s wait starts.
        NodeInstance.Lock();
        this.mAnimator.SetInteger("IdlePower", MoleRecover);
        int total = 0;
        int toStealCount = GetStealCount();
        var toSteal = new List<PuzzleBlockInstance>();

        var nodeTypes = new List<PuzzleNodeInstance.NodeType>();
        nodeTypes.Add(PuzzleNodeInstance.NodeType.Item);
        nodeTypes.Add(PuzzleNodeInstance.NodeType.Normal);
        var availableNodes = NodeInstance.StayingBlock.SceneInstance.GetNodeSets(nodeTypes, true);

        var items = !availableNodes.ContainsKey(PuzzleNodeInstance.NodeType.Item) ? null : availableNodes[PuzzleNodeInstance.NodeType.Item];
        if (items != null)
        {
            var shuffledItems = new List<PuzzleBlockInstance>(items.Count);
            // Drawing random elements out of items into a new list gives a random order, which the
            // sort below keeps among equal ranks.
            while (items.Count > 0)
            {
                var r = UnityEngine.Random.Range(0, items.Count);
                shuffledItems.Add(items[r]);
                items.RemoveAt(r);
            }
            items = shuffledItems;
            // Ranks All items first, then Area3, then the rest (V1, H1); items of one rank compare
            // equal, so the shuffle decides among them.
            items.Sort((i1, i2) =>
            {
                if (i1.StayingNode.Item == PuzzleNodeInstance.ItemType.All)
                {
                    return i2.StayingNode.Item == PuzzleNodeInstance.ItemType.All ? 0 : -1;
                }
                else if (i1.StayingNode.Item == PuzzleNodeInstance.ItemType.Area3)
                {
                    if (i2.StayingNode.Item != PuzzleNodeInstance.ItemType.All && i2.StayingNode.Item != PuzzleNodeInstance.ItemType.Area3)
                    {
                        return -1;
                    }
                }
                return i2.StayingNode.Item == PuzzleNodeInstance.ItemType.All || (i2.StayingNode.Item == PuzzleNodeInstance.ItemType.Area3 && i1.StayingNode.Item != PuzzleNodeInstance.ItemType.Area3) ? 1 : 0;
            });
            // total rises with i, so it always equals toSteal.Count. For example, with a quota of
            // 1 and items V1 and All, the sort puts All first and only it is taken.
            for (int i = 0; i < items.Count && total < toStealCount; i++, total++)
            {
                items[i].StayingNode.Lock();
                toSteal.Add(items[i]);
            }
        }

        // Normal nodes fill only what the items left of the quota; after the shuffle, combo nodes
        // sort ahead of plain ones.
        if (total < toStealCount)
        {
            var nodes = !availableNodes.ContainsKey(PuzzleNodeInstance.NodeType.Normal) ? null : availableNodes[PuzzleNodeInstance.NodeType.Normal];
            if (nodes != null)
            {
                var shuffledNodes = new List<PuzzleBlockInstance>(nodes.Count);
                while (nodes.Count > 0)
                {
                    var r = UnityEngine.Random.Range(0, nodes.Count);
                    shuffledNodes.Add(nodes[r]);
                    nodes.RemoveAt(r);
                }
                nodes = shuffledNodes;
                // comb 优先.
                nodes.Sort((i1, i2) =>
                {
                    if (i1.StayingNode.IsComboNode() && !i2.StayingNode.IsComboNode())
                    {
                        return -1;
                    }
                    else if (!i1.StayingNode.IsComboNode() && i2.StayingNode.IsComboNode())
                    {
                        return 1;
                    }
                    return 0;
                });
                for (int i = 0; i < nodes.Count && total < toStealCount; i++, total++)
                {
                    nodes[i].StayingNode.Lock();
                    toSteal.Add(nodes[i]);
                }
            }
        }

        // Steals start 0.6 s after Act, then one every 0.1 s: three targets go at 0.6, 0.7 and 0.8
        // s. b is declared per iteration, so each timer keeps its own block.
        UnityTimer.Start(GameMain.Instance, 0.6f, () =>
        {
            for (int i = 0; i < toSteal.Count; i++)
            {
                float delay = i * 0.1f;
                var b = toSteal[i];
                UnityTimer.Start(GameMain.Instance, delay, () =>
                {
                    StealFromBlock(b);
                }
                );
            }
        });
    }
}
