/*
 * Scene-side view of one puzzle node: a UI component bound to a PuzzleNodeInstance that plays its
 * effects and sounds, forwards pointer input to GameMain and moves its own state machine each
 * frame. A pooled node is prepared by Reset, which builds a new FSM, and then by DoInit, which
 * places the node and calls back once any generating effect has had time to play. Each Update
 * ticks the logic instance, clears the per-frame pop flag, may report the row to GameMain, then
 * ticks the FSM. Popping runs Pop, then DoPop, then the FSM drop-out, then OnDropOutStart and
 * OnDropOutDone, and ends in NodeInstance.Die. Spawned effects are kept in mEffList so that Reset,
 * UnloadEffs and Unload can return them. The subclasses change DoPop for nodes that take several
 * hits, going back to idle until their hit points reach zero.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using UnityEngine.EventSystems;
using CitrusFramework;
using DG.Tweening;

//////////////////////////////////////////////////////////////////////////
//////////////////////// Base puzzle node ////////////////////////////////
//////////////////////////////////////////////////////////////////////////
public class GamePuzzleNode : MonoBehaviourEx, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Logic model for this node. Kill clears it and its SceneNode back-link, so delayed callbacks
    /// test it for null before use.
    /// </summary>
    public PuzzleNodeInstance NodeInstance;

    [SerializeField]
    public AudioClip SFXEliminating;          // When eliminate this node

    [SerializeField]
    public AudioClip SFXDropOut;              // When drop out

    [SerializeField]
    private AudioClip SFXGenerating;          // When generate this node

    [SerializeField]
    private Sprite IndicateAll;
    [SerializeField]
    private Sprite IndicateArea;
    [SerializeField]
    private Sprite IndicateLine;
    [SerializeField]
    private Sprite IndicateCombo;
    [SerializeField]
    private Sprite NormalSprite;    

    [SerializeField]
    protected string GeneratingEffName;
    [SerializeField]
    protected string PoppingEffName;
    [SerializeField]
    protected float DieDelay;
    
    /// <summary>
    /// Built in Reset, and only when NodeInstance is set. The old machine is killed before it is
    /// replaced.
    /// </summary>
    protected GamePuzzleNodeFSM mFSM;
    /// <summary>
    /// Set by Pop and cleared in PostUpdate on the next Update. While it is set, IsIdle reports
    /// false, so a node already asked to pop this frame is not seen as idle.
    /// </summary>
    private bool mTriedPop = false;

    /// <summary>
    /// Indicator that is shown now. UpdateIndicate checks it and skips the sprite swap when the
    /// same type is asked for again.
    /// </summary>
    protected PuzzleNodeInstance.ItemType mIndicateType;

    /// <summary>
    /// Effects owned by this node. UnloadEffs returns all of them to the pool and clears the list.
    /// </summary>
    protected List<GameObject> mEffList = new List<GameObject>();

    [HideInInspector]
    public float DroppingVelocity;

    #region public string

    /// <summary>
    /// DoPop skips the popping effect when this returns an empty name.
    /// </summary>
    protected virtual string GetPoppingEffName()
    {
        return PoppingEffName;
    }

    /// <summary>
    /// Base nodes need no wait. Pop reads the delay from the pop method's PoppingGroup and runs the
    /// pop at once when that value is zero.
    /// </summary>
    public virtual float GetPopDelay()
    {
        return 0.0f;
    }

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {

    }

    public virtual void Act()
    {

    }

    public virtual Vector3 GetStayingOffset()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Picks a colour suffix from the node value, and any unlisted value falls back to blue. For
    /// example, Red gives "FX_AllTriggeredPop_red".
    /// </summary>
    public void AddAllReadyEff()
    {
        string effName = "FX_AllTriggeredPop";

        switch (NodeInstance.Value)
        {
            case PuzzleNodeInstance.NodeValue.Blue:
                effName += "_blue";
                break;
            case PuzzleNodeInstance.NodeValue.Red:
                effName += "_red";
                break;
            case PuzzleNodeInstance.NodeValue.Green:
                effName += "_green";
                break;
            case PuzzleNodeInstance.NodeValue.Yellow:
                effName += "_yellow";
                break;
            case PuzzleNodeInstance.NodeValue.Orange:
                effName += "_orange";
                break;
            case PuzzleNodeInstance.NodeValue.Purple:
                effName += "_purple";
                break;
            default:
                effName += "_blue";
                break;
        }

        // The effect is parented to this node and is tracked only when the pool actually returned
        // an object.
        GameObject eff = GameUtility.PlayPooledAuto(effName, transform, transform.position, Vector3.one, Quaternion.identity, null);
        if (eff != null)
        {
			mEffList.Add(eff);
		}
    }
    
    /// <summary>
    /// Same colour mapping as AddAllReadyEff, but with the "FX_ProducePop" prefix and the position
    /// raised to the centre of the cell.
    /// </summary>
    public void AddMergingEff()
    {
        string effName = "FX_ProducePop";

        switch (NodeInstance.Value)
        {
            case PuzzleNodeInstance.NodeValue.Blue:
                effName += "_blue";
                break;
            case PuzzleNodeInstance.NodeValue.Red:
                effName += "_red";
                break;
            case PuzzleNodeInstance.NodeValue.Green:
                effName += "_green";
                break;
            case PuzzleNodeInstance.NodeValue.Yellow:
                effName += "_yellow";
                break;
            case PuzzleNodeInstance.NodeValue.Orange:
                effName += "_orange";
                break;
            case PuzzleNodeInstance.NodeValue.Purple:
                effName += "_purple";
                break;
            default:
                effName += "_blue";
                break;
        }

        // Half a block up in the parent's local space, then converted to world space. With a block
        // height of 100, the point sits 50 units above the node's local position.
        Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0.0f, 0.5f * GameMain.Instance.GetBlockSize().y, 0.0f));
        GameObject eff = GameUtility.PlayPooledAuto(effName, transform, pos, Vector3.one, Quaternion.identity, null, 0.0f);
        mEffList.Add(eff);
    }    
    
    /// <summary>
    /// Nodes waiting to auto-pop skip the bounce and call back at once. Other nodes play the drop
    /// sound and tween up by 18 local units over 0.2 s with the NodeSqueezing ease, and call back
    /// when the tween ends.
    /// </summary>
    public void DoDither(CitrusFramework.Callback cb = null)
    {
        if (NodeInstance.AutoPopDelay > 0.0f)
        {
            if (cb != null)
            {
                cb();
            }
            return;
        }

        Singleton<GameSoundManager>.Instance.Play(GameMain.Instance.SFXNodeDropDone, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);

        transform.DOLocalMoveY(transform.localPosition.y + 18.0f, 0.2f)
            .SetEase(GameMain.Instance.NodeSqueezing)
            .OnComplete(() => {
                if (cb != null)
                {
                    cb();
                }
            });
    }

    /// <summary>
    /// Reparents while keeping the world position, and tracks the effect so Unload returns it with
    /// the node.
    /// </summary>
    public void AttachEff(GameObject eff)
    {
        mEffList.Add(eff);
        eff.transform.SetParent(transform, true);
    }

    /// <summary>
    /// OnLoadToScene runs first, so the row is set and any auto-pop is armed before the effect. cb
    /// is called with no null check, either at once or 0.2 s after the generating effect starts.
    /// </summary>
    public virtual void DoInit(CitrusFramework.Callback cb)
    {
        OnLoadToScene();

        if (NodeInstance.GeneratedKey.Force)
        {
            Singleton<GameSoundManager>.Instance.Play(SFXGenerating, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
        }

        if (!string.IsNullOrEmpty(NodeInstance.GeneratedKey.GeneratingEff))
        {
            // The special value "LocalEff" means this prefab's own GeneratingEffName. Any other
            // value is used as the effect name itself.
            string eff = (NodeInstance.GeneratedKey.GeneratingEff.Equals("LocalEff")) ? GeneratingEffName : NodeInstance.GeneratedKey.GeneratingEff;
            Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0.0f, 0.5f * GameMain.Instance.GetBlockSize().y, 0.0f));

            GameUtility.PlayPooledAuto(eff, transform, pos, Vector3.one, Quaternion.identity, null);

            UnityTimer.Start(GameMain.Instance, 0.2f, () => {
                cb();
            });
        }
        else
        {
            cb();
        }
    }

    /// <summary>
    /// True only when the FSM is in Idle or DroppingOut, no auto-pop is pending, no pop was tried
    /// this frame and no dropping targets are queued.
    /// </summary>
    public virtual bool IsIdle()
    {
        return (FSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle) ||
                FSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.DroppingOut))
                && NodeInstance.AutoPopDelay.Equals(0.0f)
                && mTriedPop == false 
                && NodeInstance.DroppingTargets.Count == 0;
    }

    /// <summary>
    /// Hint effect that shows a pending auto-pop. DoPop removes it when the node finally pops.
    /// </summary>
    protected GameObject mAutoPopEff;
    /// <summary>
    /// Stores the delay on the instance, spawns the looping hint effect and starts an endless yoyo
    /// scale to 0.9 over 0.5 s. The scale tween only stops through DOKill in Unload.
    /// </summary>
    public void SetAutoPop(float time)
    {
        NodeInstance.AutoPopDelay = time;

        Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0.0f, 0.5f * GameMain.Instance.GetBlockSize().y, 0.0f));
        mAutoPopEff = GameUtility.PlayPooledAuto("FX_Hint", transform, pos, Vector3.one, Quaternion.identity, null, -1);

        if (mAutoPopEff != null)
        {
			mEffList.Add(mAutoPopEff);
        }

        transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Pivot at bottom centre, then fitted to the grid cell. sizeDelta is assigned after
    /// FullInGridCell, so (2, 50) is the size that remains.
    /// </summary>
    protected virtual void ResetSize()
    {
        (transform as RectTransform).pivot = new Vector2(0.5f, 0.0f);
        TransformUtility.FullInGridCell(transform as RectTransform);
        (transform as RectTransform).sizeDelta = new Vector2(2, 50);
    }

    /// <summary>
    /// Prepares a reused node: it clears hilite tracking and coroutines, returns effects, makes the
    /// image visible and white again, destroys child GamePuzzleState objects, resets the indicator
    /// and replaces the FSM.
    /// </summary>
    public virtual void Reset()
    {
        mHilitedLastFrame = false;
        StopAllCoroutines();
        ResetSize();
        UnloadEffs();

        UnityEngine.UI.Image img = GetComponent<UnityEngine.UI.Image>();
        if (img != null)
        {
            img.enabled = true;
            img.color = Color.white;
        }

        GamePuzzleState[] states = GetComponentsInChildren<GamePuzzleState>();
        foreach (GamePuzzleState state in states)
        {
            GameObject.Destroy(state.gameObject);
        }

        // Has no effect when mIndicateType is already None, because UpdateIndicate returns early
        // for an unchanged type.
        UpdateIndicate(PuzzleNodeInstance.ItemType.None);

        if (mFSM != null)
        {
            mFSM.Kill();
        }
        if (NodeInstance != null)
        {
            mFSM = new GamePuzzleNodeFSM(this);
        }
    }

	/// <summary>
	/// Converts the press into the node's local space and rounds it to whole block offsets. y is
	/// negated because the row index grows as local y goes down. With 100x100 blocks, local (130,
	/// -260) gives i = (int)1.8 = 1 and j = (int)3.1 = 3.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		Vector3 pointerWorldPos = Camera.main.ScreenToWorldPoint(eventData.position);
		Vector3 pointerInNodePos = transform.InverseTransformPoint(pointerWorldPos);

		int iPos = (int)(pointerInNodePos.x / GameMain.Instance.GetBlockSize().x + 0.5f);
		int jPos = (int)(- pointerInNodePos.y / GameMain.Instance.GetBlockSize().y + 0.5f);

		GameMain.Instance.OnPlayerPointerDown(NodeInstance.GetTouchPuzzleNode(iPos, jPos));
	}

	/// <summary>
	/// Walks up from the object under the pointer to the first GamePuzzleNode. GameMain gets that
	/// node's instance, or null when the release is over no node.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		Transform t = eventData.pointerEnter != null ? eventData.pointerEnter.transform : null;
		GamePuzzleNode gn = null;
		while (t != null)
		{
			gn = t.GetComponent<GamePuzzleNode>();
			if (gn != null)
			{
				break;
			}
			else
			{
				t = t.parent;
			}
		}

		GameMain.Instance.OnPlayerPointerUp(gn == null ? null : gn.NodeInstance);
	}

    /// <summary>
    /// Both links are broken before Unload, so code that checks NodeInstance later sees the node as
    /// gone.
    /// </summary>
    public virtual void Kill()
    {
        NodeInstance.SceneNode = null;
        NodeInstance = null;

        if (mFSM != null)
        {
            mFSM.Kill();
        }

        Unload();
    }

    protected virtual void OnDestroy()
    {

    }

    /// <summary>
    /// The merging hint is unloaded and taken out of the list first, and its field is nulled, so
    /// the loop below does not unload it a second time.
    /// </summary>
    public void UnloadEffs()
    {
        if (mMergingHintEff != null)
        {
            GameMain.UnloadObject(mMergingHintEff);
            mEffList.Remove(mMergingHintEff);
            mMergingHintEff = null;
        }

        foreach (GameObject go in mEffList)
        {
            GameMain.UnloadObject(go);
        }

        mEffList.Clear();
    }

    /// <summary>
    /// Stops tweens on the transform and on the Image, including the endless auto-pop scale, then
    /// returns effects and the node itself. The object must have an Image component.
    /// </summary>
    public virtual void Unload()
    {
        transform.DOKill(false);
        GetComponent<UnityEngine.UI.Image>().DOKill(false);

        UnloadEffs();

        UpdateIndicate(PuzzleNodeInstance.ItemType.None);

        GameMain.UnloadObject(gameObject);
    }

    /// <summary>
    /// At most one merging hint at a time. PlayMergingHint does nothing while this field is set.
    /// </summary>
    protected GameObject mMergingHintEff;
    public virtual void PlayMergingHint()
    {
        if (mMergingHintEff == null)
        {
            // Same centre-of-cell offset as the other effects, with z pulled to -10.
            Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0.0f, 0.5f * GameMain.Instance.GetBlockSize().y, -10.0f));
            mMergingHintEff = GameUtility.PlayPooledAuto("FX_PromptExchange", transform, pos, Vector3.one, Quaternion.identity, null, -1);

            if (mMergingHintEff != null)
            {
				mEffList.Add(mMergingHintEff);
            }
        }
    }

    /// <summary>
    /// The delay comes from the pop method's group. If every PuzzleState allows it, the states are
    /// told and DoPop runs. Otherwise each state handles Pop(method) and the node goes back to
    /// idle. Delayed branches return early when the node was killed during the wait.
    /// </summary>
    public void Pop()
    {
        mTriedPop = true;

        PuzzlePoppingMethod method = NodeInstance.PopMethod;
        float delay = 0.0f;
        if (method != null)
        {
            if (method.PoppingGroup != null)
            {
                delay = method.PoppingGroup.GetPopDelay();
            }
        }

        bool canPopNow = true;
        foreach (PuzzleState state in NodeInstance.PuzzleStatus)
        {
            // With no states in PuzzleStatus, this stays true and the node pops directly.
            canPopNow = canPopNow && state.CanPopNode();
        }

        if (canPopNow)
        {
            if (delay.Equals(0.0f))
            {
                foreach (PuzzleState state in NodeInstance.PuzzleStatus)
                {
                    state.OnNodePopped();
                }

                DoPop();
            }
            else
            {
                UnityTimer.Start(GameMain.Instance, delay,
                () => {
                    if (NodeInstance == null)
                    {
                        return;
                    }
                    foreach (PuzzleState state in NodeInstance.PuzzleStatus)
                    {
                        state.OnNodePopped();
                    }

                    DoPop();
                });
            }
        }
        else
        {
            if (delay.Equals(0.0f))
            {
                foreach (PuzzleState state in NodeInstance.PuzzleStatus)
                {
                    state.Pop(method);
                }

                FSM.DoIdle();
            }
            else
            {
                UnityTimer.Start(GameMain.Instance, delay,
                () => {
                    if (NodeInstance == null)
                    {
                        return;
                    }
                    foreach (PuzzleState state in NodeInstance.PuzzleStatus)
                    {
                        state.Pop(method);
                    }

                    FSM.DoIdle();
                });
            }
        }
    }

    /// <summary>
    /// The staying block is told about the pop first. Every branch ends in FSM.DoDropOut, and the
    /// effect and sound are skipped only when the pop method sets DoPoppingEff to false.
    /// </summary>
    public virtual void DoPop()
    {
		NodeInstance.StayingBlock.PostPopNode(NodeInstance);

        if (mAutoPopEff != null)
        {
            GameMain.UnloadObject(mAutoPopEff);
            mEffList.Remove(mAutoPopEff);
            mAutoPopEff = null;
        }

        if ((NodeInstance.PopMethod == null) || NodeInstance.PopMethod.DoPoppingEff)
        {
			if (!string.IsNullOrEmpty(GetPoppingEffName()))
			{
				Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0.0f, 0.5f * GameMain.Instance.GetBlockSize().y, 0.0f));

                // Parented to the layer GameMain picks for this effect name and not added to
                // mEffList, so it is not unloaded along with the node.
                GameUtility.PlayPooledAuto(GetPoppingEffName(), GameMain.Instance.GetPopEffLayer(GetPoppingEffName()), pos, Vector3.one, Quaternion.identity, null);
				FSM.DoDropOut();
			}
			else
			{
				FSM.DoDropOut();
			}

			if (SFXEliminating != null)
			{
				Singleton<GameSoundManager>.Instance.Play(SFXEliminating, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
			}
		}
        else
        {
			FSM.DoDropOut();
		}
    }

    /// <summary>
    /// Leaving idle drops any indicator or merging hint and clears the scene's AllBlocksIdle flag
    /// for this frame.
    /// </summary>
    public void OnLeavingIdle()
    {
        RemoveIndicates();

        if (GameMain.Instance.GetScene() != null)
        {
            GameMain.Instance.GetScene().GameFrameInfo.AllBlocksIdle = false;
        }
    }

    public void RemoveIndicates()
    {
        UpdateIndicate(PuzzleNodeInstance.ItemType.None);

        if (mMergingHintEff != null)
        {
            GameMain.UnloadObject(mMergingHintEff);
            mEffList.Remove(mMergingHintEff);
            mMergingHintEff = null;
        }
    }

    /// <summary>
    /// Runs after NodeInstance.Update each frame, so mTriedPop only lasts until the next Update.
    /// </summary>
    protected virtual void PostUpdate()
    {
        mTriedPop = false;
    }

    protected virtual bool NeedSetRow()
    {
        return true;
    }

    /// <summary>
    /// Reports the row only in the Init, Idle or Dropping states. Under a GeneratorMask parent it
    /// waits until the node is below the parent's position or idle.
    /// </summary>
    public void SetRow()
    {
        if (NeedSetRow())
        {
            if (FSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Init) ||
                FSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle) ||
                FSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Dropping))
            {
                if (!transform.parent.CompareTag("GeneratorMask") ||
                    (transform.position.y < transform.parent.position.y || FSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle)))
                {
                    GameMain.Instance.SetRow(this);
                }
            }
        }
    }

    /// <summary>
    /// Hilite state from the previous Update, used to detect the frame a hilite ends.
    /// </summary>
    bool mHilitedLastFrame = false;
    /// <summary>
    /// SetRow runs every frame under a generator mask, and otherwise only on the frame the hilite
    /// turns off. The FSM is ticked even when no instance is bound.
    /// </summary>
    protected virtual void Update()
    {
        if (NodeInstance != null)
        {
            // Requires GameMain's scene to exist whenever an instance is bound.
            NodeInstance.Update(GameMain.Instance.GetScene().GameFrameInfo);

            PostUpdate();

            bool hilited = GameMain.Instance.IsHilited(this.gameObject);
            if (transform.parent.CompareTag("GeneratorMask") || (!hilited && mHilitedLastFrame))
            {
                SetRow();
            }
            mHilitedLastFrame = hilited;
        }

        if (mFSM != null)
        {
            mFSM.Update();
        }
    }

    /// <summary>
    /// PreNodeDropOut is called while the instance still has its StayingBlock. QuitBlock and the
    /// null assignment follow.
    /// </summary>
    public virtual void OnDropOutStart()
    {
        if (SFXDropOut != null)
        {
            Singleton<GameSoundManager>.Instance.Play(SFXDropOut, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
        }

        GameMain.Instance.PreNodeDropOut(NodeInstance);

        NodeInstance.QuitBlock();
        NodeInstance.StayingBlock = null;
    }

    public virtual void OnMoveStart() { }

    public virtual void OnMoveDone() { }
    
    /// <summary>
    /// GameMain is told first. Die then runs at once when DieDelay is zero, and after a timer
    /// otherwise.
    /// </summary>
    public virtual void OnDropOutDone()
    {
        GameMain.Instance.OnNodeDropOut(NodeInstance);

        if (DieDelay.Equals(0.0f))
        {
            NodeInstance.Die();
        }
        else
        {
            UnityTimer.Start(GameMain.Instance, DieDelay, () => {
                NodeInstance.Die();
            });
        }
    }

    /// <summary>
    /// Arms the hint and the scale loop again for instances that already carry an auto-pop delay.
    /// </summary>
    public virtual void OnLoadToScene()
    {
        SetRow();

        if (NodeInstance.AutoPopDelay > 0.0f)
        {
            SetAutoPop(NodeInstance.AutoPopDelay);
        }
    }

    /// <summary>
    /// Same type means no change. Nodes that are not normal keep their sprite. While the scene is
    /// missing or not idle, any request becomes None. For example, HV1 asked for during a cascade
    /// shows NormalSprite.
    /// </summary>
    public void UpdateIndicate(PuzzleNodeInstance.ItemType item)
    {
        if (mIndicateType == item)
        {
            return;
        }

        if (NodeInstance != null)
        {
            if (!NodeInstance.IsNormalNode())
            {
                return;
            }
        }

        if (GameMain.Instance.GetScene() == null || !GameMain.Instance.GetScene().IsInIdle())
        {
            item = PuzzleNodeInstance.ItemType.None;
        }

        // The type is stored even when the matching sprite is unassigned, and in that case the
        // current sprite stays.
        mIndicateType = item;
        switch (item)
        {
            case PuzzleNodeInstance.ItemType.HV1:
                if (IndicateLine != null)
                {
                    GetComponent<UnityEngine.UI.Image>().sprite = IndicateLine;
                }
                break;
            case PuzzleNodeInstance.ItemType.Area3:
                if (IndicateArea != null)
                {
                    GetComponent<UnityEngine.UI.Image>().sprite = IndicateArea;
                }
                break;
            case PuzzleNodeInstance.ItemType.All:
                if (IndicateAll != null)
                {
                    GetComponent<UnityEngine.UI.Image>().sprite = IndicateAll;
                }
                break;
            case PuzzleNodeInstance.ItemType.None:
                if (NormalSprite != null)
                {
                    GetComponent<UnityEngine.UI.Image>().sprite = NormalSprite;
                }
                break;
            case PuzzleNodeInstance.ItemType.Combo:
                if (IndicateCombo != null)
                {
                    GetComponent<UnityEngine.UI.Image>().sprite = IndicateCombo;
                }
                break;
            default:
                GameDebug.LogError("Error Indicate Type!!!");
                break;
        }
    }

    public virtual float GetDefaultRotation()
    {
        return 0.0f;
    }

    public virtual void OnDeadAnimatorStateEnter()
    {

    }

    /// <summary>
    /// Moves the node to the top layer, tilts it by -5°, then shakes it for 8 yoyo loops of 0.05 s.
    /// After that it jumps to the world-space target. It shrinks to 0.3 halfway through the jump,
    /// and on landing cb runs before the disappear effect spawns at the target.
    /// </summary>
    public void SuckedTo(Vector3 target, int jumpPower, int jumps, float duration, Callback cb)
    {
        transform.SetParent(GameMain.Instance.UltraTopLayer, true);
        transform.Rotate(0.0f, 0.0f, -5.0f, Space.Self);

        transform.DOLocalRotate(new Vector3(0.0f, 0.0f, 10.0f), 0.05f)
            .SetLoops(8, LoopType.Yoyo)
            .OnComplete(() => {
                UnityTimer.Start(GameMain.Instance, duration * 0.5f, () => {
                    transform.DOScale(0.3f, 0.3f);
                });

                transform
                .DOJump(target, jumpPower, jumps, duration)
                .OnComplete(() => {
                    cb();

                    GameUtility.PlayPooledAuto("FX_Combodisappear", GameMain.Instance.UltraTopLayer, target, Vector3.one, Quaternion.identity, null);
                });
            });
    }
    #endregion

    #region Properties
    public GamePuzzleNodeFSM FSM
    {
        get { return mFSM; }
    }

    /// <summary>
    /// Reads the scene from GameMain on each access, so it may be null.
    /// </summary>
    public PuzzleSceneInstance LogicScene
    {
        get { return GameMain.Instance.GetScene(); }
    }

    #endregion
}

//////////////////////////////////////////////////////////////////////////
/////////////////////////// Node classes /////////////////////////////////
//////////////////////////////////////////////////////////////////////////
/// 
public class GamePuzzleNodeAmber : GamePuzzleNode
{

}

/// <summary>
/// Visuals come from a child Animator, and the Image is hidden in Reset.
/// </summary>
public class GamePuzzleNodeBalloon : GamePuzzleNode
{
    Animator m_animator;

    public AudioClip SFXRope;

    public override void Reset()
    {
        base.Reset();

        GetComponent<UnityEngine.UI.Image>().enabled = false;
        m_animator = GetComponentInChildren<Animator>();
    }

    public override void DoInit(Callback cb)
    {
        base.DoInit(cb);

        // Moved to NodeUpperLayer after base init, keeping its world position.
        transform.SetParent(GameMain.Instance.NodeUpperLayer, true);
    }

    /// <summary>
    /// Returns 0.67 s instead of the base zero.
    /// </summary>
    public override float GetPopDelay()
    {
        return 0.67f;
    }

    public override void DoPop()
    {
        // Each pop removes one hit point and triggers the animation for the hit points left. For
        // example, 2 → 1 fires "balloon_eli_1". The balloon drops out only at zero.
        NodeInstance.DoDamage(1);
        m_animator.SetTrigger("balloon_eli_" + NodeInstance.HitPoint);

        if (SFXRope != null)
        {
            Singleton<GameSoundManager>.Instance.Play(SFXRope, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
        }

        if (NodeInstance.HitPoint > 0)
        {
            FSM.DoIdle();
        }
        else
        {
            base.DoPop();
        }
    }

    /// <summary>
    /// Fits to the cell before setting the pivot, and keeps the fitted size without the base
    /// class's sizeDelta.
    /// </summary>
    protected override void ResetSize()
    {
        TransformUtility.FullInGridCell(transform as RectTransform);
        (transform as RectTransform).pivot = new Vector2(0.5f, 0.0f);
    }

    /// <summary>
    /// Balloons never report their row to GameMain.
    /// </summary>
    protected override bool NeedSetRow()
    {
        return false;
    }
}

public class GamePuzzleNodeBubbleGenerator : GamePuzzleNode
{
    public override void DoPop()
    {
        // Read before base.DoPop, which starts the drop-out that clears NodeInstance.StayingBlock.
        PuzzleBlockInstance staying = NodeInstance.StayingBlock;

        base.DoPop();

        // Dirties the staying block and the 3x3 ring around it. Diagonal cells are reached only
        // through an existing up or down neighbour.
        staying.SceneBlock.CreateDirty();

        PuzzleBlockInstance neighborBlock;

        neighborBlock = staying.GetCoordNeighbour(PuzzleScene.PuzzleDir.Up) as PuzzleBlockInstance;
        if (neighborBlock != null)
        {
            neighborBlock.SceneBlock.CreateDirty();

            PuzzleBlockInstance neighborBlockNeighbor = neighborBlock.GetCoordNeighbour(PuzzleScene.PuzzleDir.Left) as PuzzleBlockInstance;
            if (neighborBlockNeighbor != null)
            {
                neighborBlockNeighbor.SceneBlock.CreateDirty();
            }

            neighborBlockNeighbor = neighborBlock.GetCoordNeighbour(PuzzleScene.PuzzleDir.Right) as PuzzleBlockInstance;
            if (neighborBlockNeighbor != null)
            {
                neighborBlockNeighbor.SceneBlock.CreateDirty();
            }
        }

        neighborBlock = staying.GetCoordNeighbour(PuzzleScene.PuzzleDir.Left) as PuzzleBlockInstance;
        if (neighborBlock != null)
        {
            neighborBlock.SceneBlock.CreateDirty();
        }

        neighborBlock = staying.GetCoordNeighbour(PuzzleScene.PuzzleDir.Right) as PuzzleBlockInstance;
        if (neighborBlock != null)
        {
            neighborBlock.SceneBlock.CreateDirty();
        }

        neighborBlock = staying.GetCoordNeighbour(PuzzleScene.PuzzleDir.Down) as PuzzleBlockInstance;
        if (neighborBlock != null)
        {
            neighborBlock.SceneBlock.CreateDirty();

            PuzzleBlockInstance neighborBlockNeighbor = neighborBlock.GetCoordNeighbour(PuzzleScene.PuzzleDir.Left) as PuzzleBlockInstance;
            if (neighborBlockNeighbor != null)
            {
                neighborBlockNeighbor.SceneBlock.CreateDirty();
            }

            neighborBlockNeighbor = neighborBlock.GetCoordNeighbour(PuzzleScene.PuzzleDir.Right) as PuzzleBlockInstance;
            if (neighborBlockNeighbor != null)
            {
                neighborBlockNeighbor.SceneBlock.CreateDirty();
            }
        }
    }
}

public class GamePuzzleNodeBucket : GamePuzzleHPNode
{
    [SerializeField]
    UnityEngine.UI.Image BarBottom;
    [SerializeField]
    UnityEngine.UI.Image BarTop;

    [SerializeField]
    List<Sprite> Bottoms;

    [SerializeField]
    List<Sprite> Tops;

    /// <summary>
    /// Combo nodes still to spawn. Set to 3 once the bucket empties and used up in Update.
    /// </summary>
    int mToPie;

    protected override Sprite GetCurrentHPTexture()
    {
        // Fill grows as hit points fall: HP 3 gives 0, HP 1 gives about 0.667, HP 0 gives 1. The
        // fill is set as a side effect of choosing the texture.
        float val = 1.0f - NodeInstance.HitPoint / 3.0f;
        BarTop.fillAmount = val;

        // HP 0 to 3 picks the matching texture, and any other value uses index 0.
        switch (NodeInstance.HitPoint)
        {
            case 0:
                return HPTextures[0];
            case 1:
                return HPTextures[1];
            case 2:
                return HPTextures[2];
            case 3:
                return HPTextures[3];
            default:
                return HPTextures[0];
        }
    }

    public override void Reset()
    {
        base.Reset();

        // The node's colour value indexes the Bottoms and Tops lists, so both need an entry for
        // every value used.
        int nValue = (int)NodeInstance.Value;
        BarBottom.sprite = Bottoms[nValue];
        BarTop.sprite = Tops[nValue];
    }

    protected override void ResetSize()
    {
        base.ResetSize();
        (transform as RectTransform).sizeDelta = Vector2.zero;
    }

    public override void DoPop()
    {
        // Above zero HP the bucket goes back to idle. At zero it stays in its current state until
        // the timer queues three combo spawns.
        NodeInstance.DoDamage(1);
        if (NodeInstance.HitPoint == 0)
        {
            UnityTimer.Start(GameMain.Instance, 0.5f, () => {
                Singleton<GameSoundManager>.Instance.Play(SFXEliminating, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
                mToPie += 3;
            });
        }
        else
        {
            FSM.DoIdle();
        }
    }

    /// <summary>
    /// Spawns combo nodes until none are left or a spawn fails, and retries the rest on later
    /// frames. Once all three are placed, HP refills to 3 and the bucket goes idle.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (mToPie > 0)
        {
            bool result = false;
            do
            {
                result = GamePuzzleComboNode.RandomAComboNode(NodeInstance.StayingBlock.SceneBlock, 
                    PuzzleNodeInstance.NodeValue.None, 
                    NodeInstance.Value, 
                    GamePuzzleComboNode.RandomType.None);
                if (result)
                {
                    mToPie--;
                }
            } while (mToPie > 0 && result != false);
            
            if (mToPie == 0)
            {
                NodeInstance.HitPoint = 3;
                FSM.DoIdle();
            }
        }
    }
}

public class GamePuzzleNodeCake : GamePuzzleHPNode
{
    [SerializeField]
    private AudioClip BlackPopSfx;

    public override void OnDropOutStart()
    {
        base.OnDropOutStart();
    }

    /// <summary>
    /// HP 1 to 5 maps to textures 0 to 4. HP 0 and any other value fall back to texture 0.
    /// </summary>
    protected override Sprite GetCurrentHPTexture()
    {
        switch (NodeInstance.HitPoint)
        {
            case 1:
                return HPTextures[0];
            case 2:
                return HPTextures[1];
            case 3:
                return HPTextures[2];
            case 4:
                return HPTextures[3];
            case 5:
                return HPTextures[4];
            default:
                return HPTextures[0];
        }
    }

    /// <summary>
    /// Only HP 0 drops the cake out. Other pops play the black-pop sound and "FX_Cake2" effect and
    /// return to idle, and HitPoint is not changed here.
    /// </summary>
    public override void DoPop()
    {
        if (NodeInstance.HitPoint == 0)
        {
            base.DoPop();
        }
        else
        {
            Singleton<GameSoundManager>.Instance.Play(BlackPopSfx, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);

            string eff = "FX_Cake2";
            Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0.0f, 0.5f * GameMain.Instance.GetBlockSize().y, 0.0f));

            GameUtility.PlayPooledAuto(eff, GameMain.Instance.GetPopEffLayer(eff), pos, Vector3.one, Quaternion.identity, null);
            FSM.DoIdle();
        }
    }
}

public class GamePuzzleNodeCalabash : GamePuzzleHPNode
{
    /// <summary>
    /// Writes the current hit points as text under the node every frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (NodeInstance != null)
        {
            UIUtility.SetText(transform, NodeInstance.HitPoint.ToString());
        }
    }
}

public class GamePuzzleNodeChocolate : GamePuzzleNode
{
}

public class GamePuzzleNodeColorCake : GamePuzzleNodeCake
{
}


public class GamePuzzleNodeDrag : GamePuzzleNode, IDragHandler
{
    #region IDragHandler implementation
    public void OnDrag(PointerEventData eventData)
    {
    }
    #endregion
}

public class GamePuzzleNodeDropCake : GamePuzzleNode
{
    public Animator mAnimator;
    public AudioClip[] mPopSFX;

    public override void Reset()
    {
        base.Reset();

        GetComponent<UnityEngine.UI.Image>().enabled = false;
        // Starts the idle clip at a random normalized time so that several drop cakes do not
        // animate in step.
        mAnimator.Play("Dropcake_1_Idle", 0, UnityEngine.Random.Range(0.0f, 1.0f));
    }

    /// <summary>
    /// Unlike the balloon, this does not deal damage itself. HP 0 drops out, and otherwise the
    /// sound and trigger follow the remaining HP.
    /// </summary>
    public override void DoPop()
    {
        if (NodeInstance.HitPoint == 0)
        {
            base.DoPop();
        }
        else
        {
            // Index HP - 1, so HP 2 plays mPopSFX[1] and fires "Eliminate_2". The array needs at
            // least as many clips as the highest HP.
            Singleton<GameSoundManager>.Instance.Play(mPopSFX[NodeInstance.HitPoint - 1], 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
            mAnimator.SetTrigger("Eliminate_" + NodeInstance.HitPoint);
            FSM.DoIdle();
        }
    }

    /// <summary>
    /// Same steps as the base ResetSize.
    /// </summary>
    protected override void ResetSize()
    {
        (transform as RectTransform).pivot = new Vector2(0.5f, 0.0f);
        TransformUtility.FullInGridCell(transform as RectTransform);
        (transform as RectTransform).sizeDelta = new Vector2(2, 50);
    }
}

public class GamePuzzleNodeEgg : GamePuzzleNode
{
}
