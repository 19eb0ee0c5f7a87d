using System;
using System.Collections.Generic;

/// <summary>
/// Star scores and the rewards of one level: parallel lists of item ids and counts per star tier,
/// and the reward of a repeated win that earns no new star.
/// </summary>
public class MLevelData
{
    public int star1;
    public int star2;
    public int star3;
    public List<int> star1Reward = new List<int>();
    public List<int> star1Count = new List<int>();
    public List<int> star2Reward = new List<int>();
    public List<int> star2Count = new List<int>();
    public List<int> star3Reward = new List<int>();
    public List<int> star3Count = new List<int>();
    public List<int> repeatReward = new List<int>();
    public List<int> repeatCount = new List<int>();
}

/// <summary>
/// One level as read from its file (format at LevelData.FromJson): the board layout, the pieces
/// placed on it, the spawn table, the targets, the limits and the star table.
/// </summary>
public class LevelData
{
    /// <summary>
    /// A board cell.
    /// </summary>
    public class Cell
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// A piece placed on the board at the start.
    /// </summary>
    public class Piece : Cell
    {
        public PuzzleNodeInstance.NodeInitProp Prop;
    }

    /// <summary>
    /// A belt cell that moves its piece one cell in Dir at the end of each turn.
    /// </summary>
    public class Belt : Cell
    {
        public PuzzleScene.PuzzleDir Dir;
    }

    /// <summary>
    /// A pair of teleport cells: a piece falling into In comes out at Out.
    /// </summary>
    public class Telepot
    {
        public Cell In;
        public Cell Out;
    }

    public int LevelId;
    public int FullMp;
    public MLevelData MLevelData = new MLevelData();

    public int Width;
    public int Height;
    /// <summary>
    /// One string per row, top row first, one character per cell: '#' no cell, '_' no cell but
    /// pieces fall through it, '.' a cell filled from the spawn table, B G P R Y O a cell with a
    /// normal piece of that colour.
    /// </summary>
    public List<string> Rows = new List<string>();
    public List<Piece> Pieces = new List<Piece>();
    public List<Cell> Spawners = new List<Cell>();
    public List<Cell> Dirty = new List<Cell>();
    public List<Cell> MoleHoles = new List<Cell>();
    public List<Belt> Belts = new List<Belt>();
    public List<Telepot> Telepots = new List<Telepot>();

    public List<PuzzleGameLevel.Target> Targets = new List<PuzzleGameLevel.Target>();
    public Dictionary<GameMain.LimitType, int> Limits = new Dictionary<GameMain.LimitType, int>();
    public List<GameDroppingSet.DropProp> Drops = new List<GameDroppingSet.DropProp>();

    /// <summary>
    /// Reads a level file. Format (JSON; enum values by name, absent lists are empty):
    /// { "LevelId": 1, "FullMp": 0,
    ///   "MLevelData": { "star1": 300, "star2": 600, "star3": 900, "star1Reward": [1], "star1Count": [10], ... },
    ///   "Rows": [ "RRGB", ".##.", ... ],
    ///   "Pieces": [ { "X": 1, "Y": 2, "Type": "Balloon", "Value": "None", "Item": "None", "Combo": false, "CollectionId": 0, "HitPoint": 1 } ],
    ///   "Spawners": [ { "X": 0, "Y": 0 } ],   (absent: the top cell of each column)
    ///   "Dirty": [ { "X": 0, "Y": 3 } ], "MoleHoles": [ ... ],
    ///   "Belts": [ { "X": 0, "Y": 4, "Dir": "Right" } ],
    ///   "Telepots": [ { "In": { "X": 0, "Y": 2 }, "Out": { "X": 3, "Y": 0 } } ],
    ///   "Targets": [ { "Type": "Red", "Count": 10, "CollectionId": 0 } ],
    ///   "Limits": [ { "Type": "Move", "Count": 20 } ],
    ///   "Drops": [ { "Type": "Normal", "Value": "Red", "Weight": 100 } ] }
    /// </summary>
    public static LevelData FromJson(string text)
    {
        Dictionary<string, object> root = (Dictionary<string, object>)MiniJSON.Json.Deserialize(text);
        LevelData data = new LevelData();
        data.LevelId = ReadInt(root, "LevelId");
        data.FullMp = ReadInt(root, "FullMp");

        Dictionary<string, object> stars = root.ContainsKey("MLevelData") ? (Dictionary<string, object>)root["MLevelData"] : new Dictionary<string, object>();
        data.MLevelData.star1 = ReadInt(stars, "star1");
        data.MLevelData.star2 = ReadInt(stars, "star2");
        data.MLevelData.star3 = ReadInt(stars, "star3");
        data.MLevelData.star1Reward = ReadInts(stars, "star1Reward");
        data.MLevelData.star1Count = ReadInts(stars, "star1Count");
        data.MLevelData.star2Reward = ReadInts(stars, "star2Reward");
        data.MLevelData.star2Count = ReadInts(stars, "star2Count");
        data.MLevelData.star3Reward = ReadInts(stars, "star3Reward");
        data.MLevelData.star3Count = ReadInts(stars, "star3Count");
        data.MLevelData.repeatReward = ReadInts(stars, "repeatReward");
        data.MLevelData.repeatCount = ReadInts(stars, "repeatCount");

        foreach (object row in ReadList(root, "Rows"))
        {
            data.Rows.Add((string)row);
            data.Width = Math.Max(data.Width, ((string)row).Length);
        }
        data.Height = data.Rows.Count;

        foreach (Dictionary<string, object> entry in ReadList(root, "Pieces"))
        {
            Piece piece = new Piece();
            ReadCell(entry, piece);
            piece.Prop = ReadProp(entry);
            data.Pieces.Add(piece);
        }
        data.Spawners = ReadCells(root, "Spawners");
        data.Dirty = ReadCells(root, "Dirty");
        data.MoleHoles = ReadCells(root, "MoleHoles");
        foreach (Dictionary<string, object> entry in ReadList(root, "Belts"))
        {
            Belt belt = new Belt();
            ReadCell(entry, belt);
            belt.Dir = ReadEnum<PuzzleScene.PuzzleDir>(entry, "Dir");
            data.Belts.Add(belt);
        }
        foreach (Dictionary<string, object> entry in ReadList(root, "Telepots"))
        {
            Telepot telepot = new Telepot();
            telepot.In = new Cell();
            telepot.Out = new Cell();
            ReadCell((Dictionary<string, object>)entry["In"], telepot.In);
            ReadCell((Dictionary<string, object>)entry["Out"], telepot.Out);
            data.Telepots.Add(telepot);
        }

        foreach (Dictionary<string, object> entry in ReadList(root, "Targets"))
        {
            PuzzleGameLevel.Target target = new PuzzleGameLevel.Target();
            target.Type = ReadEnum<GameMain.TargetType>(entry, "Type");
            target.Count = ReadInt(entry, "Count");
            target.CollectionId = ReadInt(entry, "CollectionId");
            data.Targets.Add(target);
        }
        foreach (Dictionary<string, object> entry in ReadList(root, "Limits"))
        {
            data.Limits[ReadEnum<GameMain.LimitType>(entry, "Type")] = ReadInt(entry, "Count");
        }
        foreach (Dictionary<string, object> entry in ReadList(root, "Drops"))
        {
            GameDroppingSet.DropProp drop = new GameDroppingSet.DropProp();
            drop.Prop = ReadProp(entry);
            drop.ForceWeight = ReadInt(entry, "Weight");
            data.Drops.Add(drop);
        }
        return data;
    }

    /// <summary>
    /// The layout character of a cell; '#' outside the rows.
    /// </summary>
    public char GetCellChar(int x, int y)
    {
        if (y < 0 || y >= Rows.Count || x < 0 || x >= Rows[y].Length)
        {
            return '#';
        }
        return Rows[y][x];
    }

    static PuzzleNodeInstance.NodeInitProp ReadProp(Dictionary<string, object> entry)
    {
        PuzzleNodeInstance.NodeInitProp prop = new PuzzleNodeInstance.NodeInitProp();
        prop.Type = ReadEnum<PuzzleNodeInstance.NodeType>(entry, "Type");
        prop.Value = entry.ContainsKey("Value") ? ReadEnum<PuzzleNodeInstance.NodeValue>(entry, "Value") : PuzzleNodeInstance.NodeValue.None;
        prop.Item = entry.ContainsKey("Item") ? ReadEnum<PuzzleNodeInstance.ItemType>(entry, "Item") : PuzzleNodeInstance.ItemType.None;
        prop.Combo = entry.ContainsKey("Combo") && (bool)entry["Combo"];
        prop.CollectionId = ReadInt(entry, "CollectionId");
        prop.HitPoint = ReadInt(entry, "HitPoint");
        return prop;
    }

    static void ReadCell(Dictionary<string, object> entry, Cell cell)
    {
        cell.X = ReadInt(entry, "X");
        cell.Y = ReadInt(entry, "Y");
    }

    static List<Cell> ReadCells(Dictionary<string, object> root, string key)
    {
        List<Cell> cells = new List<Cell>();
        foreach (Dictionary<string, object> entry in ReadList(root, key))
        {
            Cell cell = new Cell();
            ReadCell(entry, cell);
            cells.Add(cell);
        }
        return cells;
    }

    static List<object> ReadList(Dictionary<string, object> entry, string key)
    {
        object value;
        if (entry.TryGetValue(key, out value) && value is List<object>)
        {
            return (List<object>)value;
        }
        return new List<object>();
    }

    static int ReadInt(Dictionary<string, object> entry, string key)
    {
        object value;
        if (entry.TryGetValue(key, out value) && value != null)
        {
            return Convert.ToInt32(value);
        }
        return 0;
    }

    static List<int> ReadInts(Dictionary<string, object> entry, string key)
    {
        List<int> result = new List<int>();
        foreach (object value in ReadList(entry, key))
        {
            result.Add(Convert.ToInt32(value));
        }
        return result;
    }

    static T ReadEnum<T>(Dictionary<string, object> entry, string key)
    {
        return (T)Enum.Parse(typeof(T), (string)entry[key]);
    }
}
