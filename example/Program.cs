/*
 * Runs the game's scripts one command at a time, with no engine loop of its own. Begin resets the
 * engine, registers the two scene builders by name and loads Welcome. Each input line then becomes
 * a single command. Commands that change input or network state are followed by exactly one
 * Engine.Frame, while frames, wait and draw step frames themselves and debug, listed and show need
 * none. A failing line is reported and skipped, so the rest of the script still runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for the scripts. It registers the scene builders, loads
/// "Welcome", then runs one input line at a time (see README.md), from a file or standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Begin();
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        // Reads until ReadLine gives null at the end of the file or stream.
        for (string line; (line = input.ReadLine()) != null;) Run(line);
    }

    public static void Begin()
    {
        Engine.Reset();
        Engine.scenes["Welcome"] = Scenes.Welcome;
        Engine.scenes["Game"] = Scenes.Game;
        // LoadScene only records the name; the Frame that follows is what builds Welcome.
        SceneManager.LoadScene("Welcome");
        Engine.Frame();
    }

    public static void Run(string line)
    {
        // Only spaces separate words and repeated spaces give no empty words; a tab stays inside a
        // word.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped without being echoed.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        Console.WriteLine("> " + line);
        try
        {
            // The whole line goes along as well, because button needs its label with the spaces
            // intact.
            Run(words[0], words.Skip(1).ToArray(), line);
        }
        catch (Exception e)
        {
            // Any exception lands here, including one thrown by game code during the frame after a
            // command, and it ends only this line.
            Console.WriteLine("cannot read this line (" + e.Message + "); skipped");
        }
    }

    static void Run(string command, string[] a, string line)
    {
        // A missing argument throws IndexOutOfRangeException and a non-number throws
        // FormatException, and Run reports both.
        int N(int i) => int.Parse(a[i], CultureInfo.InvariantCulture);
        switch (command)
        {
            case "frames": Frames(N(0)); return;
            // Turns seconds into frames: with a deltaTime of 0.02, "wait 0.5" runs 25 frames.
            case "wait": Frames((int)Math.Round(float.Parse(a[0], CultureInfo.InvariantCulture) / Time.deltaTime)); return;
            case "mouse": Input.mousePosition = new Vector3(N(0), N(1), 0); break;
            case "down": case "up": Input.SetButton(N(0), command == "down"); break;
            case "cell": Input.mousePosition = Cell(N(0), N(1)); break;
            case "draw": Draw(N(0), N(1), N(2)); return;
            // Trims first so that the offset of "button".Length lands right after the word; the
            // label keeps its inner spaces.
            case "button": GUILayout.pressed = line.Trim().Substring("button".Length).Trim(); break;
            case "debug": PlayerSpellCasterDrawer.instance.localDebugMode = true; return;
            // Lists a match under the game's own name with N(0) of 4 places taken, so the game's
            // match search finds it.
            case "listed": NetworkMatch.ListElsewhere(GameName(), N(0)); return;
            case "connect": NetworkServer.Connect(); break;
            case "disconnect": NetworkServer.Disconnect(N(0)); break;
            // The error code is always 6.
            case "error": NetworkServer.Error(N(0), 6); break;
            case "cmd": NetworkServer.Command(N(0), a[1], a.Skip(2).ToArray()); break;
            case "pause": Engine.Broadcast("OnApplicationPause", true); break;
            case "quit": Engine.Broadcast("OnApplicationQuit"); break;
            case "show": Show(); return;
            default: throw new FormatException("no command " + command);
        }
        // Reached only by the commands that break out of the switch; the others have returned.
        Engine.Frame();
    }

    static void Frames(int count)
    {
        // A count of zero or less runs no frames.
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    // The name under which this game lists its matches, so that a match hosted elsewhere is found.
    static string GameName() =>
        (string)typeof(Match).GetField("kGameName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new Match());

    // The centre of grid cell row, column, from the corners of the drawing area.
    static Vector3 Cell(int row, int column)
    {
        var input = Camera.main.GetComponent<PatternInput>();
        Vector3 upLeft = input.upLeftCorner.transform.position, downRight = input.downRightCorner.transform.position;
        // The horizontal cell width is also used for the row step, so cells are taken to be
        // square. With the Game corners (262, 634) and (762, 134) and a size of 25, width is 20,
        // and cell 2, 3 lies at (332, 584).
        float width = (downRight.x - upLeft.x) / input.size;
        // Rows count downward from the upper-left corner, so y falls as the row number grows.
        return new Vector3(upLeft.x + width * (column + 0.5f), upLeft.y - width * (row + 0.5f), 0);
    }

    // Clicks every set cell of spell k, its top-left corner at row, column.
    static void Draw(int k, int row, int column)
    {
        // The spell is a grid of flags, and only true cells are clicked.
        var spell = Camera.main.GetComponent<Pattern>().spellList[k];
        for (int i = 0; i < spell.Length; i++)
            for (int j = 0; j < spell[i].Length; j++)
                if (spell[i][j])
                {
                    Input.mousePosition = Cell(row + i, column + j);
                    // The press and the release each get their own frame, so each click is seen
                    // down and then up.
                    Input.SetButton(0, true);
                    Engine.Frame();
                    Input.SetButton(0, false);
                    Engine.Frame();
                }
    }

    static void Show()
    {
        Console.WriteLine("scene " + Engine.scene);
        foreach (var shown in GUILayout.shown) Console.WriteLine("  on screen: " + shown);
        foreach (var go in Engine.Active())
            foreach (var c in go.components)
            {
                // Gives one description for each kind of component; other components, and
                // animators with no parameters, print nothing.
                string state = c switch
                {
                    Text t => "\"" + t.text + "\"",
                    Image i => "fill " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture),
                    Animator a when a.parameters.Count > 0 => string.Join(", ", a.parameters.Select(p => p.Key + " = " + p.Value)),
                    AudioSource s => "music " + s.clip?.name + (s.isPlaying ? ", playing" : ""),
                    ParticleSystem p => (p.isPlaying ? "emitting" : "fading") + " towards " + p.transform.forward,
                    MeshFilter f => "trail of " + f.mesh.vertices.Length + " vertices",
                    _ => null
                };
                if (state != null) Console.WriteLine("  " + go.name + ": " + state);
            }
        // The null check on Camera.main covers scenes without a main camera, such as one still
        // loading.
        var grid = Camera.main?.GetComponent<PatternInput>();
        if (grid != null)
            foreach (var row in grid.GetMarksArray()) Console.WriteLine("  " + string.Concat(row.Select(m => m ? '#' : '.')));
    }
}
