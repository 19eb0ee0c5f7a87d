using UnityEngine;

public class PuzzleIndicateAll : PuzzleIndicate
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// This indicator stands for the item type that affects everything.
    /// </summary>
    public override PuzzleNodeInstance.ItemType ItemType()
    {
        return PuzzleNodeInstance.ItemType.All;
    }
}
