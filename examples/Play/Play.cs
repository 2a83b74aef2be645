// Does Unity's part for GameController: builds the scene objects and prefabs that the script looks up,
// runs frames, delivers typed keys, swipes and clicks, and prints what is on screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Play
{
    const int Frames = 150;
    const float FrameLength = 0.02f;
    static readonly string[] Buttons = { "BtnRestart", "BtnNext", "BtnPre" };

    static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode>
    {
        ["w"] = KeyCode.W, ["a"] = KeyCode.A, ["s"] = KeyCode.S, ["d"] = KeyCode.D, ["space"] = KeyCode.Space,
    };

    static readonly Dictionary<string, Vector2> Swipes = new Dictionary<string, Vector2>
    {
        ["up"] = new Vector2(0, 20), ["down"] = new Vector2(0, -20), ["left"] = new Vector2(-20, 0), ["right"] = new Vector2(20, 0),
    };

    public static void Main()
    {
        Start();
        Console.Write(Screen());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.Write(Do(line.Trim()));
        }
    }

    // Builds the scene and the prefabs, then puts GameController on an object, which runs its Awake.
    public static void Start()
    {
        Engine.NewScene();
        var canvas = new GameObject("Canvas");
        Child(canvas, "Operation");
        foreach (string name in Buttons)
        {
            Child(canvas, name).AddComponent<Button>();
        }
        Child(canvas, "Level").AddComponent<Text>();
        Child(canvas, "changeScene").AddComponent<Image>().color = new Color(0, 0, 0, 0);
        GameObject word = Child(canvas, "Word");
        word.AddComponent<Image>();
        foreach (string name in new[] { "PinYin", "From", "JieShao" })
        {
            Child(word, name).AddComponent<Text>();
        }
        new GameObject("Board");

        Resources.Register("Prefabs/Board", new GameObject("Board"));
        Resources.Register("Prefabs/empty", Cell("empty"));
        GameObject waiting = Cell("waiting");
        Drawn(waiting, "word");
        Drawn(waiting, "BG");
        Resources.Register("Prefabs/waiting", waiting);
        GameObject block = Cell("block");
        Drawn(Drawn(block, "word"), "BG");
        Resources.Register("Prefabs/block", block);

        new GameObject("GameController").AddComponent<GameController>();
    }

    // Delivers one command, runs the frames that follow it, and tells what is then on screen.
    public static string Do(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (Keys.TryGetValue(command, out KeyCode key))
        {
            Input.PressKey(key);
        }
        else if (words.Length == 2 && words[0] == "swipe" && Swipes.TryGetValue(words[1], out Vector2 delta))
        {
            Input.AddTouch(new Touch { phase = TouchPhase.Moved, deltaPosition = delta });
            Input.AddTouch(new Touch { phase = TouchPhase.Ended });
        }
        else if (words.Length == 2 && words[0] == "click" && Buttons.Contains(words[1]))
        {
            GameObject button = GameObject.Find("Canvas/" + words[1]);
            if (!button)
            {
                return words[1] + " is not showing\n";
            }
            button.GetComponent<Button>().onClick.Invoke();
        }
        else
        {
            return "unknown command: " + command + "\n";
        }
        for (int frame = 0; frame < Frames; frame++)
        {
            Engine.Step(FrameLength);
        }
        return Screen();
    }

    // The level, what shows of the buttons and the hint, the board top row first, and the word card while it shows.
    public static string Screen()
    {
        var screen = new StringBuilder("level " + Text("Level") + "  showing:");
        foreach (string name in Buttons.Append("Operation").Where(name => GameObject.Find("Canvas/" + name)))
        {
            screen.Append(' ').Append(name == "Operation" ? "hint" : name);
        }
        screen.AppendLine();

        var cells = new string[GameController.width, GameController.height];
        foreach (Transform cell in GameObject.Find("Board").transform)
        {
            int i = (int)Math.Round((cell.position.x - GameController.left) / GameController.path);
            int j = (int)Math.Round((cell.position.y - GameController.bottom) / GameController.path);
            cells[i, j] = cell.name.StartsWith("finished") ? "*"
                : cell.name.StartsWith("empty") ? "_"
                : GameObject.Find(cell.name + "/word").GetComponent<SpriteRenderer>().sprite.name;
        }
        for (int j = GameController.height - 1; j >= 0; j--)
        {
            screen.AppendLine(string.Concat(Enumerable.Range(0, GameController.width).Select(i => (cells[i, j] ?? ".").PadLeft(4))));
        }

        GameObject card = GameObject.Find("Canvas/Word");
        if (card)
        {
            screen.AppendLine("card " + card.GetComponent<Image>().sprite.name + "  "
                + Text("Word/PinYin") + " | " + Text("Word/From") + " | " + Text("Word/JieShao"));
        }
        return screen.ToString();
    }

    static string Text(string path) => GameObject.Find("Canvas/" + path).GetComponent<Text>().text;

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject Drawn(GameObject parent, string name)
    {
        GameObject child = Child(parent, name);
        child.AddComponent<SpriteRenderer>();
        return child;
    }

    // A cell at the size the script gives it back after its pulse, with a collider that covers one cell
    // (2.5 at scale 0.53 is 1.325 units in the world).
    static GameObject Cell(string name)
    {
        var cell = new GameObject(name);
        cell.transform.localScale = new Vector3(0.53f, 0.53f, 1);
        cell.AddComponent<BoxCollider2D>().size = new Vector2(2.5f, 2.5f);
        return cell;
    }
}
