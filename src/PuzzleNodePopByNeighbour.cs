/*
 * Defines a one-hit special node that neighbouring pops can remove and that never joins a chain,
 * plus two subclasses of it. DoPop applies the method's damage first and calls base.DoPop only
 * once HitPoint is zero or below. PuzzleNodePopColorNeighbour narrows neighbour pops by value, and
 * PuzzleNodePopToCombo keeps the base behaviour with HitPoint 1.
 */
using System.Collections.Generic;

public class PuzzleNodePopByNeighbour : PuzzleNodeInstance
{
    public PuzzleNodePopByNeighbour(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        this.HitPoint = 1;
    }

    protected override void DoPop(PuzzlePoppingMethod method)
    {
        DoDamage(method.Damage);
        if (HitPoint <= 0)
        {
            base.DoPop(method);
        }
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return this.Popable(popMethod);
    }
    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        return false;
    }
    public override bool IsSpeciallyNode()
    {
        return true;
    }
}

public class PuzzleNodePopColorNeighbour : PuzzleNodePopByNeighbour
{
    public PuzzleNodePopColorNeighbour(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        this.HitPoint = 1;
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        // A method whose value is None matches a node of any colour.
        return this.Popable(popMethod) && (popMethod.Value == Value || popMethod.Value == NodeValue.None);
    }
}

public class PuzzleNodePopToCombo : PuzzleNodePopByNeighbour
{
    public PuzzleNodePopToCombo(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        this.HitPoint = 1;
    }
}
