using UnityEngine;

public class PuzzleIndicateLine : PuzzleIndicate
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
    /// This indicator stands for the HV1 item type.
    /// </summary>
    public override PuzzleNodeInstance.ItemType ItemType()
    {
        return PuzzleNodeInstance.ItemType.HV1;
    }
}
