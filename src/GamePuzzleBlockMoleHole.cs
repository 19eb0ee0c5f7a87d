using UnityEngine;

/// <summary>
/// A cell with a mole hole: the hole shows while its mole lives and closes when the mole leaves.
/// </summary>
public class GamePuzzleBlockMoleHole : GamePuzzleBlock
{
    [SerializeField]
    private GameObject Hole;

    public void MoleDie()
    {
        Hole.SetActive(false);
    }
}
