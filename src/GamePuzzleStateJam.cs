/*
 * A jam state view. On death, if GameMain gives a jam position, the jam flies there, then GameMain
 * is notified and the object is destroyed. Otherwise the base OnDead runs.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleCombat;


public class GamePuzzleStateJam : GamePuzzleState
{
    public GamePuzzleStateJam()
    {
    }

    public void Awake()
    {
    }

    protected override void OnDead()
    {
        Vector3 targetPosition;
        if (GameMain.Instance.GetJamPosition(out targetPosition))
        {
            Transform item = transform;
            // Clearing State before the flight keeps the base Update from calling OnDead again
            // while the jam is moving.
            State = null;
            GameMain.Instance.PreJamDropOut();


            GameMain.Instance.FlyToTarget(targetPosition, item, delegate
            {
                GameMain.Instance.OnJamPopped();
                GameObject.Destroy(gameObject);
            });
        }
        else
        {
            base.OnDead();
        }
    }
}
