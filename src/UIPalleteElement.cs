using UnityEngine;

public class UIPalleteElement : MonoBehaviour
{

    // runtime values are use to map into this enumeration to determine pallete element
    [SerializeField]
    PuzzleNodeInstance.NodeValue Value;

    /// <summary>
    /// The picked value is passed to the nearest UIPuzzlePallete above this element's parent.
    /// </summary>
    void Awake()
    {
        var btn = GetComponent<UnityEngine.UI.Button>();

        btn.onClick.AddListener(() =>
        {
            transform.parent.GetComponentInParent<UIPuzzlePallete>().OnColorPicked(Value);
        });
    }
}
