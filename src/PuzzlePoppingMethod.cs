/// <summary>
/// How a node is being popped: by what, with how much damage, in which colour, by which group and
/// next to which popping node.
/// </summary>
public class PuzzlePoppingMethod
{
    /// <summary>
    /// PlayerClick: the tapped piece; Chain: the rest of a tapped group; Item: a board item's
    /// blast; PuzzleItem: a battle item (hammer); Skill: an ally or boss skill; SelfPop: the piece
    /// pops by itself (auto pop, laser fire).
    /// </summary>
    public enum ElimitateType
    {
        None,
        PlayerClick,
        Chain,
        Item,
        PuzzleItem,
        Skill,
        SelfPop
    }

    public ElimitateType PoppingType;
    public PuzzleNodeInstance.NodeValue Value;
    public PuzzleNodeInstance.NodeType Type;
    public int Damage;
    public PuzzlePopGroup PoppingGroup;
    public PuzzleNode NeighbourPopNode;
    public bool DoPoppingEff = true;

    public PuzzlePoppingMethod(int damage, PuzzleNodeInstance.NodeValue value, PuzzleNodeInstance.NodeType type, ElimitateType poppingType)
    {
        Damage = damage;
        Value = value;
        Type = type;
        PoppingType = poppingType;
    }
}
