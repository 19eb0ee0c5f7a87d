// The start: does the Unity player's part. Builds the first scene, runs frames and reads typed commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Exits with 1 only when the scene name matches no class in the Game assembly. It returns 0 on
    /// quit, on end of input, or when the game asks to quit. Exceptions such as an unparsable
    /// number or a missing Assets folder are not caught.
    /// </summary>
    static int Main(string[] args)
    {
        string save = Path.Combine(Directory.GetCurrentDirectory(), "save");
        string scene = "GameInitLoading";
        bool debug = args.Contains("--debug");
        // Each option takes the next argument as its value, so a trailing --save or --scene with
        // nothing after it is ignored. A repeated option keeps the last value.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--save") save = Path.GetFullPath(args[i + 1]);
            else if (args[i] == "--scene") scene = args[i + 1];
        }
        Assembly game = Assembly.Load("Game");
        // The scene name is checked against type names in the Game assembly before any engine
        // setup, so a wrong name fails before anything is created.
        if (game.GetType(scene) == null)
        {
            Console.Error.WriteLine("There is no scene " + scene + ": no class of that name in the game.");
            return 1;
        }
        Directory.CreateDirectory(save);
        // Init must come before LoadScene. The first second of frames lets the scene's start-up
        // run before any command is read.
        EngineLoop.Init(FindAssets(), save);
        EngineLoop.LoadScene(scene);
        EngineLoop.Run(1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splits the line into the command word and the rest, so "type Name hello world" gives
            // arg "Name hello world". A blank line is skipped.
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "quit":
                    return 0;
                case "wait":
                    // InvariantCulture makes "0.5" parse the same in every locale. An empty or
                    // non-numeric value throws FormatException.
                    EngineLoop.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "show":
                    foreach (GameObject root in EngineLoop.Roots()) Show(root.transform, 0);
                    foreach (LocalNotification.Entry entry in LocalNotification.Scheduled) Console.WriteLine("notification " + entry);
                    // Analytics records print only when the program was started with --debug,
                    // oldest first.
                    if (debug) foreach (string call in CitrusFramework.Singleton<BIUtility>.Instance.Records) Console.WriteLine("analytics " + call);
                    break;
                case "click":
                    GameObject target = EngineLoop.Find(arg);
                    if (target == null) Console.WriteLine("no active object " + arg);
                    else { EngineLoop.Click(target); EngineLoop.Run(0.5f); }
                    break;
                case "tap":
                    string[] xy = arg.Split(' ');
                    // Expects two integer board coordinates. With no GameMain instance or an empty
                    // block, the piece is null and only a message is printed.
                    PuzzleBlock block = GameMain.Instance == null ? null : GameMain.Instance.GetScene().GetBlock(int.Parse(xy[0]), int.Parse(xy[1]));
                    PuzzleNodeInstance piece = block == null ? null : block.StayingNode;
                    if (piece == null || piece.SceneNode == null) Console.WriteLine("no piece at " + arg);
                    else { EngineLoop.Click(piece.SceneNode.gameObject); EngineLoop.Run(0.5f); }
                    break;
                case "type":
                    // Only the first word names the field. The rest, spaces included, becomes the
                    // text, and with no rest the field is cleared. No frames run afterwards.
                    string[] parts = arg.Split(new[] { ' ' }, 2);
                    GameObject field = EngineLoop.Find(parts[0]);
                    InputField input = field == null ? null : field.GetComponent<InputField>();
                    if (input == null) Console.WriteLine("no input field " + parts[0]);
                    else input.text = parts.Length > 1 ? parts[1] : "";
                    break;
                case "pause":
                    EngineLoop.Pause(true);
                    break;
                case "resume":
                    EngineLoop.Pause(false);
                    EngineLoop.Run(0.5f);
                    break;
                case "back":
                    // Back is simulated as a press of the Escape key.
                    EngineLoop.PressKey(KeyCode.Escape);
                    EngineLoop.Run(0.5f);
                    break;
                default:
                    Console.WriteLine("commands: click <name or path>, tap <board x> <board y>, type <name> <text>, wait <seconds>, back, pause, resume, show, quit");
                    break;
            }
            // Checked after every command, so a quit the game asked for during the frames just run
            // ends the program with 0.
            if (EngineLoop.QuitRequested) return 0;
        }
        return 0;
    }

    static string FindAssets()
    {
        // Walks up from the binary's folder to the first ancestor that holds both an Assets and a
        // src folder. Reaching the root without finding one throws.
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "Assets")) && Directory.Exists(Path.Combine(dir.FullName, "src")))
                return Path.Combine(dir.FullName, "Assets");
        }
        throw new DirectoryNotFoundException("Assets folder not found above " + AppContext.BaseDirectory);
    }

    static void Show(Transform node, int depth)
    {
        // activeSelf checks only this object's own flag, so an inactive node hides its whole
        // subtree from the listing.
        if (!node.gameObject.activeSelf) return;
        // Each level of depth adds two spaces, so a grandchild of a root starts with four.
        StringBuilder line = new StringBuilder(new string(' ', depth * 2)).Append(node.name);
        Text text = node.GetComponent<Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) line.Append(" \"").Append(text.text).Append('"');
        GamePuzzleNode piece = node.GetComponent<GamePuzzleNode>();
        // Board coordinates appear only for a puzzle piece whose instance sits on a block.
        PuzzleBlock cell = piece == null || piece.NodeInstance == null ? null : piece.NodeInstance.StayingBlock;
        if (cell != null) line.Append($" ({cell.Coord.x}, {cell.Coord.y})");
        if (node.GetComponent<Button>() != null) line.Append(" [button]");
        Toggle toggle = node.GetComponent<Toggle>();
        if (toggle != null) line.Append(toggle.isOn ? " [on]" : " [off]");
        Console.WriteLine(line);
        for (int i = 0; i < node.childCount; i++) Show(node.GetChild(i), depth + 1);
    }
}
