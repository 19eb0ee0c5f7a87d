using System.Collections.Generic;

/// <summary>
/// Picks the piece for an empty spawn cell from the level's weighted drop table. Collectible
/// target pieces are left out once enough of them have been put on the board.
/// </summary>
public class PuzzleGameSpawner
{
    public PuzzleNodeInstance.NodeKey NextKey()
    {
        PuzzleGameLevel level = GameMain.Instance.Level;
        List<GameDroppingSet.DropProp> drops = new List<GameDroppingSet.DropProp>();
        List<int> weights = new List<int>();
        foreach (GameDroppingSet.DropProp drop in level.LData.Drops)
        {
            if (drop.Prop.Type == PuzzleNodeInstance.NodeType.DropCollect && level.CollectAllNode(TargetOf(drop.Prop)))
            {
                continue;
            }
            drops.Add(drop);
            weights.Add((int)drop.ForceWeight);
        }
        if (drops.Count == 0)
        {
            return null;
        }
        GameDroppingSet.DropProp picked = GameUtility.RandomFromList(drops, weights);

        PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
        key.Prop.Type = picked.Prop.Type;
        key.Prop.Value = picked.Prop.Value;
        key.Prop.Item = picked.Prop.Item;
        key.Prop.Combo = picked.Prop.Combo;
        key.Prop.CollectionId = picked.Prop.CollectionId;
        key.Prop.HitPoint = picked.Prop.HitPoint;
        return key;
    }

    static GameMain.TargetType TargetOf(PuzzleNodeInstance.NodeInitProp prop)
    {
        switch (prop.CollectionId)
        {
            case 2: return GameMain.TargetType.Spice2;
            case 3: return GameMain.TargetType.Spice3;
            case 4: return GameMain.TargetType.Spice4;
            default: return GameMain.TargetType.Spice;
        }
    }
}
