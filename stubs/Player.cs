// Stand-in for the Unity player (not Unity's code): it builds the scene that src/ looks up by name and
// tag, with plain values and blank textures for the art, then runs its frames from typed taps and keys
// and prints what each frame drew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reads tap, key and wait commands from standard input until the game quits or input ends, runs
/// frames for them and prints what the last frame drew. Load resets the engine's shared static
/// state before rebuilding the scene. Frame hands its tap and key to GUI and Input for that frame
/// only.
/// </summary>
public static class Player
{
    public static IReadOnlyList<Drawing> Drawn { get { return GUI.drawn; } }
    public static bool Quit { get { return Application.quitting; } }

    /// <summary>
    /// Arguments: [WIDTH HEIGHT]. Commands, one a line: "tap X Y", "key Escape", "wait N".
    /// </summary>
    static void Main(string[] args)
    {
        Load(args.Length > 1 ? int.Parse(args[0]) : 480, args.Length > 1 ? int.Parse(args[1]) : 800, "PlayerPrefs.txt");
        string line;
        while (!Quit && (line = Console.ReadLine()) != null)
        {
            string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 3 && word[0] == "tap")
            {
                Frame(new Vector2(float.Parse(word[1], CultureInfo.InvariantCulture), float.Parse(word[2], CultureInfo.InvariantCulture)));
            }
            else if (word.Length == 2 && word[0] == "key")
            {
                Frame(null, Enum.Parse<KeyCode>(word[1]));
            }
            else if (word.Length == 2 && word[0] == "wait")
            {
                for (int i = int.Parse(word[1]); i > 0; i--)
                {
                    Frame();
                }
            }
            else
            {
                Console.WriteLine("commands: tap X Y, key Escape, wait N");
                continue;
            }
            foreach (Drawing d in Drawn)
            {
                Console.WriteLine(d);
            }
        }
    }

    /// <summary>
    /// Loads the scene anew, as a restart does, on a screen of that size with PlayerPrefs in that file.
    /// </summary>
    public static void Load(int width, int height, string prefsFile)
    {
        Screen.width = width;
        Screen.height = height;
        Time.timeScale = 1;
        Application.quitting = false;
        GUI.drawn.Clear();
        PlayerPrefs.Open(prefsFile);
        GameObject.scene.Clear();

        new GameObject("GameManager").AddComponent<GameManager>();

        GameObject walls = new GameObject("Walls");
        for (int i = 1; i <= 4; i++)
        {
            GameObject wall = new GameObject("Wall" + i);
            wall.transform.parent = walls.transform;
            wall.AddComponent<Renderer>();
        }

        GameObject dicePrefab = new GameObject("Dice");
        dicePrefab.tag = "Dice";
        dicePrefab.AddComponent<Dice>().diceAudio1 = new AudioClip { name = "DiceHit" };
        dicePrefab.AddComponent<Rigidbody>();
        dicePrefab.AddComponent<AudioSource>();
        GameObject cube = new GameObject("Dice002");
        cube.transform.parent = dicePrefab.transform;
        cube.AddComponent<Renderer>();
        dicePrefab.Remove(false);

        GameObject spawn = new GameObject("DiceSpawn");
        spawn.transform.position = new Vector3(-3, 2, -6);

        Dices dices = new GameObject("Dices").AddComponent<Dices>();
        dices.summaryNormal = Style("summaryNormal", 10, 0);
        dices.summaryNotReady = Style("summaryNotReady", 10, 0);
        dices.dicePrefab = dicePrefab;
        dices.spawnObject = spawn.transform;

        GUIControl gui = new GameObject("GUIControl").AddComponent<GUIControl>();
        gui.skin = new GUISkin
        {
            window = Style("window", 0, 10),
            button = Style("button", 4, 8),
            label = Style("label", 4, 2),
            box = Style("box", 0, 0),
            horizontalSlider = Style("horizontalslider", 4, 0),
            horizontalSliderThumb = Style("horizontalsliderthumb", 0, 0),
            customStyles = new[]
            {
                Style("CloseBtn", 0, 0),
                Style("DialogHeader", 4, 4),
                Style("SettingsBtn", 0, 0, Blank("SettingsIcon", 128, 128)),
                Style("DiceInfoBtn", 10, 0, Blank("DiceInfoIcon", 128, 128))
            }
        };
        gui.colorPicker = Blank("ColorPicker", 360, 16);
        gui.Numbers = Enumerable.Range(1, 6).Select(n => Blank(n.ToString(), 64, 64)).ToArray();
        gui.dicePrefab = dicePrefab;
        gui.closeX = width - 70;
        gui.closeY = 10;

        new GameObject("DiceDomeGUIText");

        foreach (MonoBehaviour script in Scripts())
        {
            script.Call("Awake");
        }
    }

    /// <summary>
    /// One frame: the physics step, Update, then OnGUI with the frame's tap or key.
    /// </summary>
    public static void Frame(Vector2? tap = null, KeyCode key = KeyCode.None)
    {
        GUI.drawn.Clear();
        GUI.tap = tap;
        Input.key = key;
        foreach (GameObject g in GameObject.scene.ToList())
        {
            // Exactly one physics step runs each frame here, while Unity steps physics by elapsed
            // time, so a frame there can hold none or several steps.
            g.GetComponent<Rigidbody>()?.Step(0.02f * Time.timeScale);
        }
        Run("Update");
        // OnGUI runs once a frame here, with the tap already set, while Unity calls it once for
        // each GUI event, layout and repaint included.
        Run("OnGUI");
    }

    /// <summary>
    /// Start comes before a script's first other message, for scripts made during the frame too.
    /// </summary>
    static void Run(string message)
    {
        List<MonoBehaviour> fresh;
        while ((fresh = Scripts().Where(s => !s.started).ToList()).Count > 0)
        {
            foreach (MonoBehaviour script in fresh)
            {
                script.started = true;
                script.Call("Start");
            }
        }
        foreach (MonoBehaviour script in Scripts())
        {
            if (script)
            {
                script.Call(message);
            }
        }
    }

    static List<MonoBehaviour> Scripts()
    {
        return GameObject.scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
    }

    static GUIStyle Style(string name, int margin, int padding, Texture2D background = null)
    {
        GUIStyle style = new GUIStyle { name = name };
        style.margin = new RectOffset(margin, margin, margin, margin);
        style.padding = new RectOffset(padding, padding, padding, padding);
        style.normal.background = background;
        return style;
    }

    static Texture2D Blank(string name, int width, int height)
    {
        return new Texture2D(width, height) { name = name };
    }
}
