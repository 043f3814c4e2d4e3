/*
 * Runs the game as a console program: the constructor resets Engine, registers the scenes and
 * popups through Stage, builds the Boot object and settles so the intro scene is up before the
 * first command. Execute splits one text line into a command and an argument, runs it through Run,
 * and reports any new engine errors. Commands that reach the game call Settle so game time passes
 * before the next command. Show writes the screen as text by walking the active objects of the
 * current scene and popups. Program.Main reads options, prints the first screen and feeds console
 * lines to Execute until the game ends or input runs out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Plays Unity's part: registers the scenes and popups, loads the boot object, steps frames at a
/// fixed rate and runs the player's commands, one a line. Tests can drive it in-process.
/// </summary>
public class Game
{
    public const string Help = "commands: tap NAME, back, wait SECONDS, pause, resume, alert ok|cancel, show, quit";

    // Game time run after each command so that animations, invokes and loads finish.
    const float SettleTime = 1.5f;

    /// <summary>
    /// Mirrors the state last sent to Engine.Pause; while set, Settle and wait pass no time and
    /// Busy refuses tap and back.
    /// </summary>
    bool paused;
    /// <summary>
    /// Count of Engine.Log entries already scanned, so Execute reports each error line only once.
    /// </summary>
    int logSeen;

    /// <summary>
    /// Set by quit or by a quit the game asks for; from then on Execute returns "" for every line.
    /// </summary>
    public bool Ended { get; private set; }

    public Game(string prefs, float aspect)
    {
        // The engine is reset before the prefs path and aspect are set, so the settings and
        // registrations below start from an empty state.
        Engine.Reset();
        Engine.PrefsPath = prefs;
        Engine.Aspect = aspect;
        // Registration comes before Build because Boot.Start changes to "IntroScene", which must
        // already be registered.
        Stage.Register();
        Engine.Build(() =>
        {
            var boot = new GameObject("Boot");
            boot.AddComponent<Boot>();
            boot.AddComponent<ACRAHelper>();
        });
        // Lets Boot's Awake and Start run and the intro scene load before the first command is
        // read.
        Settle();
    }

    /// <summary>
    /// Runs one command line and returns what it prints ("" for nothing), then any new engine errors.
    /// </summary>
    public string Execute(string line)
    {
        // A null line, which is what Main gets at end of input, is treated as quit. Splitting on
        // whitespace into at most two parts keeps the rest of the line whole: "wait 2 3" gives the
        // argument "2 3", which then fails to parse. A blank line gives no words and returns "".
        var words = (line ?? "quit").Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || Ended)
            return "";
        string arg = words.Length > 1 ? words[1].Trim() : null;
        var output = new List<string>();
        try
        {
            // A command that throws becomes an output line, so one bad command does not end the
            // loop in Main.
            output.Add(Run(words[0].ToLowerInvariant(), arg));
        }
        catch (Exception e)
        {
            output.Add("error: " + e);
        }
        // The game itself can ask to quit; this finishes that quit once and marks the game ended.
        if (!Ended && Engine.QuitRequested)
        {
            Engine.Quit();
            Ended = true;
            output.Add("the game has quit");
        }
        // Only log lines added since the last call and starting with "ERROR: " are passed on.
        output.AddRange(Engine.Log.Skip(logSeen).Where(l => l.StartsWith("ERROR: ")));
        logSeen = Engine.Log.Count;
        // Empty pieces are dropped, so a command that prints nothing and raises no errors returns
        // "".
        return string.Join("\n", output.Where(o => o.Length > 0));
    }

    string Run(string command, string arg)
    {
        switch (command)
        {
            case "tap":
                // Busy is checked first, and ?? returns its reason when it is not null; Tap runs
                // only when input can reach the game.
                return arg == null ? "tap needs a name" : Busy() ?? Tap(arg);
            case "back":
                if (Busy() != null)
                    return Busy();
                // Back is sent to the game as an Escape key press.
                Engine.PressKey(KeyCode.Escape);
                Settle();
                return "";
            case "wait":
                float seconds;
                // The invariant culture makes "1.5" parse the same way in every locale. A missing
                // argument fails TryParse, and a negative number is refused.
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                    return "wait needs a number of seconds";
                // Wait checks only pause, not Busy, because an open alert does not stop game time.
                // It runs the engine without Settle, so no wait is made for a locked screen.
                if (paused)
                    return "the game is paused: no time passes";
                Engine.Run(seconds);
                return "";
            case "pause":
            case "resume":
                // True when the command asks for the state already held, that is, pause while
                // paused or resume while running.
                if (paused == (command == "pause"))
                    return paused ? "already paused" : "not paused";
                paused = !paused;
                Engine.Pause(paused);
                // After a resume this lets the game run on. After a pause it returns at once,
                // because paused is already set.
                Settle();
                return "";
            case "alert":
                // Alert is not routed through Busy, so an alert can be answered while the game is
                // paused.
                if (!NativeAlert.IsOpen)
                    return "no alert is open";
                if (arg != "ok" && arg != "cancel")
                    return "alert needs ok or cancel";
                NativeAlert.Answer(arg == "ok");
                Settle();
                return "";
            case "show":
                return Show();
            case "quit":
                // Main also sends quit after its loop; that second call returns "" because Ended
                // is already set.
                Engine.Quit();
                Ended = true;
                return "";
            case "help":
                return Help;
        }
        return "unknown command: " + command + "\n" + Help;
    }

    // Why input cannot reach the game now, or null.
    string Busy()
    {
        // Pause is checked before the alert, so its message wins when both apply.
        if (paused)
            return "the game is paused: resume first";
        return NativeAlert.IsOpen ? "an alert is open: alert ok|cancel" : null;
    }

    /// <summary>
    /// Runs SettleTime of game time. If the screen is then locked, it steps frames with 1 ms real
    /// sleeps until the lock clears, and then runs SettleTime again so whatever follows the unlock
    /// can finish. When paused it does nothing.
    /// </summary>
    void Settle()
    {
        if (paused)
            return;
        Engine.Run(SettleTime);
        // A new puzzle is made on a worker thread while the screen is blocked; give it real time.
        var clock = Stopwatch.StartNew();
        bool waited = false;
        // The 30-second wall-clock cap ends the wait if the lock never clears; the next Show then
        // reports input as locked.
        while (Scene.IsLocked && clock.Elapsed.TotalSeconds < 30)
        {
            waited = true;
            Engine.Step();
            Thread.Sleep(1);
        }
        if (waited)
            Engine.Run(SettleTime);
    }

    // The layer that takes taps: the top popup when one is open, else the scene.
    static GameObject Layer()
    {
        return Scene.TopPopup ?? Scene.CurrentScene();
    }

    /// <summary>
    /// Taps the active object named name. A cell is hit on its placed tile when it has one, else
    /// on its background; a number button on its digit.
    /// </summary>
    string Tap(string name)
    {
        var layer = Layer();
        // The first active object with that exact name wins, searched depth-first from the layer
        // root, so objects under a closed or inactive branch cannot be tapped.
        var go = layer == null ? null : Objects(layer).FirstOrDefault(o => o.name == name);
        if (go == null)
            return "no " + name + " on " + (layer == null ? "the screen" : layer.name);
        // A cell such as "05TileBG" takes the tap on its Tile child when that child is active,
        // otherwise on the background itself.
        if (go.GetComponent<TileBG>() != null)
        {
            var tile = go.transform.Find("Tile");
            if (tile != null && tile.gameObject.activeSelf)
                go = tile.gameObject;
        }
        else if (go.GetComponent<NumberTile>() != null)
        {
            // Child 0 is the digit button, because Stage.Line creates it before the note and hint
            // sprites.
            go = go.transform.GetChild(0).gameObject;
        }
        var item = go.GetComponent<tk2dUIItem>();
        if (item == null)
            return name + " is not a button";
        // When the item refuses the click, no time is run and the command reports it.
        if (!item.SimulateClick())
            return name + " does not respond now";
        Settle();
        return "";
    }

    // The active objects under root, root first.
    static IEnumerable<GameObject> Objects(GameObject root)
    {
        // The active check repeats at each level of the recursion, so a whole inactive subtree is
        // skipped. The order is depth-first with each parent before its children.
        if (!root.activeInHierarchy)
            yield break;
        yield return root;
        for (int i = 0; i < root.transform.childCount; i++)
        {
            foreach (var go in Objects(root.transform.GetChild(i).gameObject))
                yield return go;
        }
    }

    static string Path(GameObject root, GameObject go)
    {
        // The path is relative to root, and root's own name is left out: a Score under ScorePanel
        // under the theme gives "ScorePanel/Score".
        string path = go.name;
        for (var t = go.transform.parent; t != null && t.gameObject != root; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }

    static bool Shown(GameObject go)
    {
        var r = go.GetComponent<MeshRenderer>();
        // Active in the hierarchy, with either no MeshRenderer or an enabled one.
        return go.activeInHierarchy && (r == null || r.enabled);
    }

    /// <summary>
    /// What the screen shows: scene and popups, the board, the texts, the buttons that answer a
    /// tap now, and an open alert.
    /// </summary>
    public string Show()
    {
        var s = new StringBuilder();
        var scene = Scene.CurrentScene();
        s.Append("scene: ").Append(scene == null ? "none" : scene.name);
        var top = Scene.TopPopup;
        // Other open popups are root objects that are active, named in Stage.Popups and not the
        // top one. The top popup is added last so its texts print after the ones beneath it.
        var popups = Engine.RootObjects.Where(r => r.activeSelf && Stage.Popups.Contains(r.name) && r != top).ToList();
        if (top != null)
        {
            s.Append("   popup: ").Append(top.name);
            if (popups.Count > 0)
                s.Append(" (over ").Append(string.Join(", ", popups.Select(p => p.name))).Append(")");
            popups.Add(top);
        }
        s.AppendLine();
        if (scene != null)
        {
            Board(s, scene);
            // On the game's board the texts are named from the theme they sit in.
            var set = Objects(scene).FirstOrDefault(o => o.name == "TileBGSet");
            // When no board exists, texts are listed from the scene root instead.
            Texts(s, set == null ? scene : set.transform.parent.gameObject, "");
        }
        foreach (var p in popups)
            Texts(s, p, p.name + ": ");
        Buttons(s, Layer());
        // An ad on screen, with its order's counters (requests, loads, failed loads, shows).
        if (PriveLio.Context.BADManager != null)
            foreach (var order in PriveLio.Context.BADManager.Orders.Where(o => o.ToString().Contains("/Show)")))
                s.Append("ad: ").AppendLine(order.ToString());
        if (NativeAlert.IsOpen)
            s.Append("alert: ").Append(NativeAlert.Title).Append(" - ").Append(NativeAlert.Message).AppendLine("   (alert ok|cancel)");
        // Removes the newline left by the last AppendLine.
        return s.ToString().TrimEnd();
    }

    static void Board(StringBuilder s, GameObject scene)
    {
        var set = Objects(scene).FirstOrDefault(o => o.name == "TileBGSet");
        if (set == null)
            return;
        // Slots are indexed by each cell's two-digit name prefix: "23TileBG" goes to index 23,
        // which is row 2, column 5 (2*9+5). A slot that no cell fills prints as " ? ".
        var cells = new string[81];
        var notes = new List<string>();
        for (int i = 0; i < set.transform.childCount; i++)
        {
            var bg = set.transform.GetChild(i);
            int index = int.Parse(bg.name.Substring(0, 2));
            var tile = bg.Find("Tile").gameObject;
            string digit = ".";
            bool group = false;
            if (Shown(tile))
            {
                var name = tile.GetComponent<tk2dSprite>().spriteName;
                // The digit is the last character of the tile's sprite name; an empty sprite name
                // prints "?".
                digit = string.IsNullOrEmpty(name) ? "?" : name.Substring(name.Length - 1);
                group = tile.transform.Find("EffectGroup").gameObject.activeSelf;
            }
            else
            {
                var note = bg.Find("Note");
                // Collects the note digits whose children named "1".."9" are active, for example
                // "37". A cell with any notes shows "+" on the grid.
                var marks = string.Concat(Enumerable.Range(1, 9).Where(n => note.Find(n.ToString()).gameObject.activeInHierarchy));
                if (marks.Length > 0)
                {
                    digit = "+";
                    notes.Add(bg.name + " " + marks + (note.Find("NoteSelection").gameObject.activeInHierarchy ? " *" : ""));
                }
            }
            bool chosen = bg.Find("Selection").gameObject.activeSelf;
            // Each cell is three characters: "[5]" when chosen, " 5*" when highlighted, " 5 "
            // otherwise. The brackets replace the highlight star.
            cells[index] = (chosen ? "[" : " ") + digit + (chosen ? "]" : group ? "*" : " ");
        }
        s.AppendLine("board (a cell is NNTileBG, NN = row start + column; [x] chosen, x* highlighted, + notes):");
        s.AppendLine("      0  1  2    3  4  5    6  7  8");
        for (int r = 0; r < 9; r++)
        {
            if (r == 3 || r == 6)
                s.AppendLine("     ---------+-----------+----------");
            // Each row is labelled with the index of its first cell: row 3 is labelled "27".
            s.Append((r * 9).ToString("00")).Append("  ");
            for (int c = 0; c < 9; c++)
                s.Append(c == 3 || c == 6 ? " |" : "").Append(cells[r * 9 + c] ?? " ? ");
            s.AppendLine();
        }
        if (notes.Count > 0)
            s.Append("notes: ").AppendLine(string.Join(", ", notes));
        var missCount = Objects(scene).FirstOrDefault(o => o.name == "MissCount");
        if (missCount != null)
        {
            // Counts only the direct children named Miss*, so the inner "Miss" sprite that Stage
            // puts inside each slot of the new theme is not counted. A slot counts as a miss
            // unless its sprite is "icon_broken_off".
            int misses = Objects(missCount).Count(o => o.name.StartsWith("Miss") && o.transform.parent == missCount.transform
                && o.GetComponent<tk2dSprite>().spriteName != "icon_broken_off");
            // An active brokenRun object replaces the count.
            bool broken = Objects(missCount).Any(o => o.name == "brokenRun");
            s.Append("misses: ").AppendLine(broken ? "more than 3 (broken run)" : misses.ToString());
        }
        if (Objects(scene).Any(o => o.name == "ZNoteBTN" && o.GetComponent<tk2dSprite>().spriteName == "btn_memo_02"))
            s.AppendLine("note input: on");
    }

    static void Texts(StringBuilder s, GameObject root, string prefix)
    {
        foreach (var go in Objects(root))
        {
            var tm = go.GetComponent<TextMesh>();
            var tk = go.GetComponent<tk2dTextMesh>();
            // A TextMesh is used before a tk2dTextMesh on the same object. An alpha of 0.05 or
            // less counts as hidden. Newlines are flattened so each text stays on one line.
            string text = tm != null && tm.color.a > 0.05f ? tm.text : tk != null && tk.color.a > 0.05f ? tk.text : null;
            if (!string.IsNullOrEmpty(text) && Shown(go))
                s.Append(prefix).Append(Path(root, go)).Append(": ").AppendLine(text.Replace("\n", " "));
        }
    }

    static void Buttons(StringBuilder s, GameObject layer)
    {
        if (layer == null)
            return;
        // While tk2d input is disabled, no button can answer, so none are listed.
        if (!tk2dUIManager.Instance.InputEnabled)
        {
            s.AppendLine("buttons: none now (input is locked)");
            return;
        }
        var names = new List<string>();
        bool cells = false;
        foreach (var go in Objects(layer))
        {
            var item = go.GetComponent<tk2dUIItem>();
            // Disabled items and items whose collider is disabled are left out.
            if (item == null || !item.enabled || (go.collider != null && !go.collider.enabled))
                continue;
            // The 81 cells and their tiles are left out of the list, and one "cells:" line stands
            // for them all.
            if (go.GetComponent<TileBG>() != null || go.GetComponent<Tile>() != null)
            {
                cells = true;
                continue;
            }
            var parent = go.transform.parent;
            // A digit button is reported under its NumberTile parent's name, such as "Number5"
            // instead of "5".
            var shown = parent != null && parent.GetComponent<NumberTile>() != null ? parent.gameObject : go;
            // Named sprites inside the button show its state (lock, pause, note, hint, selected).
            var marks = Objects(shown).Where(o => o != shown && o != go && o.GetComponent<tk2dSprite>() != null)
                .Select(o => o.GetComponent<tk2dSprite>().spriteName).Where(n => !string.IsNullOrEmpty(n)).ToList();
            // A button scaled above 1.2 on x is listed as raised.
            if (shown.transform.localScale.x > 1.2f)
                marks.Add("raised");
            // Other sprites inside the button are listed after its name; if the note sprite in
            // Number5 were active, the entry would read "Number5(note)".
            names.Add(shown.name + (marks.Count > 0 ? "(" + string.Join(" ", marks) + ")" : ""));
        }
        s.Append("buttons: ").AppendLine(string.Join(", ", names));
        if (cells)
            s.AppendLine("cells: 00TileBG .. 80TileBG");
    }

    /// <summary>
    /// "9:16", "9/16" or "0.5625".
    /// </summary>
    public static float ParseAspect(string text)
    {
        // "9:16" gives 9/16 = 0.5625, and a single number is taken as it is. Text that does not
        // parse throws FormatException.
        var parts = text.Split(':', '/');
        float value = float.Parse(parts[0], CultureInfo.InvariantCulture);
        return parts.Length > 1 ? value / float.Parse(parts[1], CultureInfo.InvariantCulture) : value;
    }
}

static class Program
{
    static int Main(string[] args)
    {
        // By default, prefs go in a file in the user's home folder.
        string prefs = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".sudoku-prefs.json");
        float aspect = 9f / 16f;
        for (int i = 0; i < args.Length; i++)
        {
            // An unknown option, or --prefs or --aspect with no value after it, prints usage and
            // exits with code 2.
            if (args[i] == "--log")
                Engine.LogToConsole = true;
            else if (args[i] == "--prefs" && i + 1 < args.Length)
                prefs = args[++i];
            else if (args[i] == "--aspect" && i + 1 < args.Length)
                aspect = Game.ParseAspect(args[++i]);
            else
            {
                Console.Error.WriteLine("usage: host [--prefs FILE] [--aspect 9:16] [--log]\n" + Game.Help);
                return 2;
            }
        }
        var game = new Game(prefs, aspect);
        // Prints the first screen before reading any command.
        Console.WriteLine(game.Execute("show"));
        string line;
        // The loop ends when the game ends or when ReadLine returns null at end of input.
        while (!game.Ended && (line = Console.ReadLine()) != null)
        {
            var output = game.Execute(line);
            if (output.Length > 0)
                Console.WriteLine(output);
        }
        // Makes sure the game quits when input runs out; if it has already ended, this does
        // nothing.
        game.Execute("quit");
        return 0;
    }
}
