using UnityEngine;

public class PuzzleIndicateArea : PuzzleIndicate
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
    /// This indicator stands for the Area3 item type.
    /// </summary>
    public override PuzzleNodeInstance.ItemType ItemType()
    {
        return PuzzleNodeInstance.ItemType.Area3;
    }
}
