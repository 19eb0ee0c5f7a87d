using UnityEngine;

/// <summary>
/// A colour palette over the board; picking one of its colours (UIPalleteElement) closes it.
/// </summary>
public class UIPuzzlePallete : MonoBehaviour
{
    public void OnColorPicked(PuzzleNodeInstance.NodeValue value)
    {
        gameObject.SetActive(false);
    }
}
