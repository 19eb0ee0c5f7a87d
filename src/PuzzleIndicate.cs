using UnityEngine;

/// <summary>
/// Base for selection indicators; each subclass reports which item type it stands for.
/// </summary>
public abstract class PuzzleIndicate : MonoBehaviourEx
{

    // Use this for initialization
    void Start()
    {
   
    }

    // Update is called once per frame
    void Update()
    {
   
    }

    public abstract PuzzleNodeInstance.ItemType ItemType();
}
