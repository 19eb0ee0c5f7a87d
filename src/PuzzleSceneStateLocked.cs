/*
 * Locked state that only supplies its id and overrides no entry or reason logic.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSceneStateLocked : PuzzleSceneState
{
    public PuzzleSceneStateLocked(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.Locked);
    }
}
