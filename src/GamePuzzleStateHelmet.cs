/*
 * Each frame, writes the helmet state's Hp as text, then runs the base death check.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleCombat;


public class GamePuzzleStateHelmet : GamePuzzleStateSkill
{
    // Use this for initialization
    void Start()
    {

    }

    protected override void Update()
    {
        PuzzleStateHelmet state = this.State as PuzzleStateHelmet;
        UIUtility.SetText(transform, state.Hp.ToString());
        base.Update();
    }
}
