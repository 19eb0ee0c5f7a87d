/*
 * Animates an owl node that sleeps, wakes on a hit that leaves hit points, and flies off when its
 * hit points reach 0. A pooled ZZZ effect is spawned hidden on loading, shown after a random
 * delay, kept on the animator's position every frame, hidden on waking and unloaded on the final
 * pop. Update puts the owl back to sleep when the node instance raises IsRecover and the animator
 * is not already in the Sleep state.
 */
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;
using static GameMain;

public class GamePuzzleNodeOwl : GamePuzzleNode
{
    public AudioClip AwakeSFX;

    private Animator controller;
    private const string mZZZ = "FX_Owl_ZZZ";
    private const string mFly = "Fx_Owl_Fly";

    private GameObject mZZZObj;

    private float popFlyDelay = 0.1f;

    public override void Reset()
    {
        base.Reset();
        GetComponent<Image>().enabled = false;
        controller = GetComponentInChildren<Animator>();
        // Cleared so the next OnLoadToScene spawns a fresh ZZZ effect.
        mZZZObj = null;
    }

    public override void OnLoadToScene()
    {
        base.OnLoadToScene();
        if (mZZZObj == null)
        {
            mZZZObj = GameUtility.PlayPooledAuto(mZZZ, GameMain.Instance.NodeUpperLayer, controller.transform.position, Vector3.one, Quaternion.identity, timer: -1);
            mZZZObj.SetActive(false);
            
            // A random 0-4 s wait passes before the ZZZ shows; the null check covers the effect
            // having been unloaded by a pop in the meantime.
            float duration = Random.Range(0f, 4f);
            Singleton<UnityTimer>.Instance.StartTimer(duration, () =>
            {
                if (mZZZObj != null)
                    mZZZObj.SetActive(true);
            });
        }
    }

    protected override void ResetSize()
    {
        (this.transform as RectTransform).pivot = new Vector2(0.5f, 0);
        TransformUtility.FullInGridCell(transform as RectTransform);
        (this.transform as RectTransform).sizeDelta = new Vector2(2, 10);
    }

    public override float GetPopDelay()
    {
        return 0.666f;
    }

    public override void DoPop()
    {
        NodeInstance.DoDamage(1);
        if (NodeInstance.HitPoint == 0)
        {
            transform.SetParent(GameMain.Instance.NodeUpperLayer);
            // The index in the popping group is added to 0.05 and clamped to 0.2, so index 0
            // starts after 0.05 s and index 1 or more after 0.2 s.
            float duration = Mathf.Clamp(NodeInstance.PopMethod.PoppingGroup.GetIndexInSameType(NodeInstance) + 0.05f, 0, 0.2f);
            Singleton<UnityTimer>.Instance.StartTimer(duration, () =>
            {
                controller.SetTrigger("owl_fly_stand");
                GameUtility.PlayPooledAuto(mFly, GameMain.Instance.GetPopEffLayer(mFly), controller.transform.position, Vector3.one, Quaternion.identity);
            });
            // Unloaded and nulled here so Update stops moving it.
            GameMain.UnloadObject(mZZZObj);
            mZZZObj = null;
            // owl_fly triggers after GetPopDelay, 0.666 s.
            Singleton<UnityTimer>.Instance.StartTimer(GetPopDelay(), () =>
            {
                // 猫头鹰飞行动画
                controller.SetTrigger("owl_fly");
            });

            base.DoPop();
        }
        else
        {
            GameSoundManager.Instance.Play(AwakeSFX, priority: GameSoundManager.SFXPriority.Kickable);
            controller.SetTrigger("owl_wake");
            mZZZObj.SetActive(false);
            this.FSM.DoIdle();
        }
    }

    protected override void Update()
    {
        base.Update();
        var owl = NodeInstance as PuzzleNodeOwl;
        // IsRecover is consumed here, so sleep is triggered once per recovery; while the animator
        // is already in Sleep, the flag stays set.
        if (owl != null && owl.IsRecover && !IsInState("Sleep"))
        {
            owl.IsRecover = false;
            controller.SetTrigger("owl_sleep");
            mZZZObj.SetActive(true);
        }
        if(mZZZObj != null)
        {
            mZZZObj.transform.position = controller.transform.position;
        }
    }

    bool IsInState(string name)
    {
        return controller != null && controller.GetCurrentAnimatorStateInfo(0).IsName(name);
    }
}
