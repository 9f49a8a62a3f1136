// The player: does Unity's part for the game. It registers the scenes and prefabs, loads Init and runs
// the frame loop, then reads one command a line from stdin (or the file given as argument):
//   up down left right ok back   press that key for one frame (ok: Return, back: Escape)
//   click NAME                   OnClick to the active object of that name, as NGUI's camera sends it
//   type NAME TEXT               TEXT typed into the input field NAME (an active UIInput)
//   wait S                       run S simulated seconds
//   screen                       print the active UI and the object under the focus marker
//   quit
// After each command it runs frames until no request is pending. Debug.Log lines go to stdout.
// The game server's address comes from SPAWNKIT_API (default http://127.0.0.1:8009).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    static string scene = string.Empty;   // the scene last named in the output

    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow },
        { "right", KeyCode.RightArrow }, { "ok", KeyCode.Return }, { "back", KeyCode.Escape },
    };

    static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Console.Write(Start());
        string line;
        while (!Engine.Quitting && (line = input.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                continue;
            Console.WriteLine("> " + line.Trim());
            Console.Write(Execute(line));
        }
        return 0;
    }

    // Registers everything, loads Init and runs until the start settles; returns what was printed.
    // Without SPAWNKIT_API the game would call its fixed address: the local server stand-in is used instead.
    public static string Start()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SPAWNKIT_API")))
            Environment.SetEnvironmentVariable("SPAWNKIT_API", "http://127.0.0.1:8009");
        return Capture(() =>
        {
            Scenes.RegisterAll();
            Engine.LoadFirstScene("Init");
            scene = "Init";
            Console.WriteLine("[scene Init]");
            Settle();
        });
    }

    // Runs one command as typed; returns what it printed (the game's log included).
    public static string Execute(string command)
    {
        return Capture(() => Run(command.Trim()));
    }

    static void Run(string command)
    {
        string[] words = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0].ToLowerInvariant() : string.Empty;
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        KeyCode key;
        float seconds;
        if (keys.TryGetValue(verb, out key))
        {
            Input.Press(key);
            Engine.Step();
        }
        else if (verb == "click" && arg.Length > 0)
        {
            GameObject go = GameObject.Find(arg);
            if (go == null)
            {
                Console.WriteLine("no active object " + arg);
                return;
            }
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        else if (verb == "type" && arg.IndexOf(' ') > 0)
        {
            string name = arg.Substring(0, arg.IndexOf(' '));
            GameObject go = GameObject.Find(name);
            UIInput field = go != null ? go.GetComponent<UIInput>() : null;
            if (field == null)
            {
                Console.WriteLine("no active input " + name);
                return;
            }
            field.value = arg.Substring(name.Length + 1);
        }
        else if (verb == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            Engine.Run(seconds);
        }
        else if (verb == "screen")
        {
            Screen();
            return;
        }
        else if (verb == "quit")
        {
            Application.Quit();
            return;
        }
        else
        {
            Console.WriteLine("commands: up down left right ok back | click NAME | type NAME TEXT | wait S | screen | quit");
            return;
        }
        Settle();
    }

    // Frames until nothing is pending for a few frames in a row (a cap keeps a stuck request from hanging);
    // each scene loaded meanwhile is named.
    static void Settle()
    {
        DateTime until = DateTime.UtcNow.AddSeconds(30);
        int idle = 0;
        for (int frame = 0; frame < 20000 && idle < 3 && !Engine.Quitting && DateTime.UtcNow < until; frame++)
        {
            bool pending = Engine.Pending > 0;
            if (pending)
                Thread.Sleep(1);
            Engine.Step();
            idle = pending || Engine.Pending > 0 ? 0 : idle + 1;
            if (Application.loadedLevelName != scene)
            {
                scene = Application.loadedLevelName;
                Console.WriteLine("[scene " + scene + "]");
            }
        }
        if (Engine.Pending > 0)
            Console.WriteLine("(still pending: " + Engine.Pending + ")");
    }

    // The active UI: each active object with a label's text, a sprite's name, a progress value or an
    // input's value, the active 3D models, playing audio sources, and where the focus marker sits.
    static void Screen()
    {
        Console.WriteLine("scene " + Application.loadedLevelName);
        var models = new List<string>();
        var sounds = new List<string>();
        GameObject marker = null;
        foreach (GameObject go in Engine.Objects)
        {
            if (go.transform.parent == null)
                Print(go.transform, string.Empty, models, sounds, ref marker);
        }
        if (models.Count > 0)
            Console.WriteLine("models: " + string.Join(" ", models));
        if (sounds.Count > 0)
            Console.WriteLine("playing: " + string.Join(" ", sounds));
        if (marker != null)
        {
            GameObject target = FocusMenu.GetFocusTarget();
            Vector3 p = marker.transform.localPosition;
            Console.WriteLine("focus: " + (target != null ? PathOf(target.transform)
                : string.Format(CultureInfo.InvariantCulture, "({0}, {1})", p.x, p.y)));
        }
    }

    static void Print(Transform t, string path, List<string> models, List<string> sounds, ref GameObject marker)
    {
        GameObject go = t.gameObject;
        if (!go.activeInHierarchy)
            return;
        if (go.name == "FocusMenu(Clone)")
            marker = go;
        string line = null;
        var label = go.GetComponent<UILabel>();
        var sprite = go.GetComponent<UISprite>();
        var bar = go.GetComponent<UIProgressBar>();
        var input = go.GetComponent<UIInput>();
        if (label != null)
            line = "\"" + label.text.Replace("\n", "\\n") + "\"";
        else if (input != null)
            line = "input \"" + input.value + "\"";
        else if (bar != null)
            line = bar.value.ToString("0.##", CultureInfo.InvariantCulture);
        else if (sprite != null)
            line = "[" + sprite.spriteName + "]";
        if (line != null)
            Console.WriteLine("  " + path + go.name + ": " + line);
        if (go.GetComponent<MeshRenderer>() != null)
            models.Add(path + go.name);
        foreach (AudioSource src in go.GetComponents<AudioSource>())
        {
            if (src.isPlaying)
                sounds.Add((src.clip != null ? src.clip.name : "?") + (src.mute ? "(muted)" : string.Empty));
        }
        string childPath = t.parent == null ? string.Empty : path + go.name + "/";
        for (int i = 0; i < t.childCount; i++)
            Print(t.GetChild(i), childPath, models, sounds, ref marker);
    }

    static string PathOf(Transform t)
    {
        string path = t.gameObject.name;
        for (Transform p = t.parent; p != null && p.parent != null; p = p.parent)
            path = p.gameObject.name + "/" + path;
        return path;
    }

    static string Capture(Action action)
    {
        TextWriter saved = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(saved);
        }
        return text.ToString();
    }
}
