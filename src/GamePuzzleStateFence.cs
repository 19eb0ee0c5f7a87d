/*
 * A fence state view. It shows child 0 while Life is above 1 and child 1 at 1 or below. On death,
 * if GameMain gives a lock position, the fence flies there and then notifies GameMain and destroys
 * itself. Otherwise the base OnDead runs.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleCombat;


public class GamePuzzleStateFence : GamePuzzleState
{
    public void Awake()
    {

    }

    protected override void Update()
    {
        // Without a State, Update returns early, so neither the children nor the death check are
        // touched.
        if (this.State == null)
        {
            return;
        }

        this.transform.GetChild(0).gameObject.SetActive(State.Life > 1);
        this.transform.GetChild(1).gameObject.SetActive(State.Life <= 1);

        base.Update();
    }

    protected override void OnDead()
    {
        Vector3 targetPosition;
        if (GameMain.Instance.GetLockPosition(out targetPosition))
        {
            Transform item = transform;
            // State is cleared before the flight so Update returns early and OnDead does not run
            // again while the fence is flying.
            State = null;
            GameMain.Instance.PreFenceDropOut();

            GameMain.Instance.FlyToTarget(targetPosition, item, delegate
                {
                    GameMain.Instance.OnFencePopped();
                    GameObject.Destroy(gameObject);
                });
        }
        else
        {
            base.OnDead();
        }
    }
}
