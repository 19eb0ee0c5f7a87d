/*
 * The base view for a puzzle cell state. Each frame, Update checks whether the bound State is
 * dead, and OnDead then clears State and destroys this GameObject. Pop plays a pooled popping
 * effect half a block above the cell, plus a sound, but only when an effect name is set.
 * Subclasses override Update or OnDead and call back into these.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using BattleCombat;


public class GamePuzzleState : MonoBehaviour
{
    public PuzzleState State;

    [SerializeField]
    private string PoppingEffName;//消失特效
    [SerializeField]
    private AudioClip SFXPop;//消失音效

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (this.State != null)
        {
            if (this.State.IsDead())
            {
                this.OnDead();
            }
        }    
    }

    protected virtual void OnDead()
    {
        // State is cleared first so that later Update calls skip the death check, because Destroy
        // only takes effect at the end of the frame.
        State = null;
        GameObject.Destroy(gameObject);
    }

    public virtual void Pop()
    {
        if (!string.IsNullOrEmpty(this.PoppingEffName))
        {
            // The effect sits half a block height (using block size index 0) above the local
            // position, converted to world space through the parent.
            Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize(0).y, 0));

            GameUtility.PlayPooledAuto(PoppingEffName, GameMain.Instance.GetPopEffLayer(PoppingEffName), pos, Vector3.one, Quaternion.identity, null, 1.0f);

            // The sound plays only together with the effect. With no effect name, Pop does
            // nothing.
            Singleton<GameSoundManager>.Instance.Play(SFXPop);//播放消失音效
        }
    }
}
