/*
 * Each frame, shows Life minus Counter as text and plays the HP-down sound whenever that value
 * differs from the previous frame's.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using BattleCombat;


public class GamePuzzleStateBomb : GamePuzzleState
{
    [SerializeField]
    private AudioClip SFXHPDown;

    private int mCount;

    // Use this for initialization
    void Start()
    {
        // Start records the initial value so that no sound plays on the first frame.
        mCount = State.Life - State.Counter;
    }

    protected override void Update()
    {
        int count = State.Life - State.Counter;
        if (count != mCount)
        {
            Singleton<GameSoundManager>.Instance.Play(SFXHPDown);
            mCount = count;
        }
        UIUtility.SetText(transform, count.ToString());
        base.Update();
    }
}
