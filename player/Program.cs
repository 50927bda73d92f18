using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part and no more. Creates the scene's root object "GameStart", runs frames
/// on the real clock and turns typed lines into touches, text input and drum hits:
///   tap PATH | drag PATH DX | slide PATH VALUE | type PATH TEXT | hit NOTE | network off|on|data | wait SECONDS | screen | quit
/// PATH names an object by the last segments of its path, e.g. LoginWindow/Btn_Sure. `--network off|data` starts
/// the tablet with no network or on carrier data only.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = Arg(args, "--data", "run");
        string server = Arg(args, "--server", "http://127.0.0.1:8089/");
        string root = System.IO.Path.GetFullPath(data) + "/";
        string ipFile = root + "LorbeTra/ip.txt";
        if (!File.Exists(ipFile))
        {
            Directory.CreateDirectory(root + "LorbeTra");
            File.WriteAllText(ipFile, server + "\n" + server + "download/\n");
        }
        Engine.Init(root, System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        Engine.Network = Network(Arg(args, "--network", "on"));
        Start();

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        DateTime waitUntil = DateTime.MinValue;
        while (!Engine.QuitRequested)
        {
            Engine.Frame();
            Thread.Sleep(15);
            if (DateTime.Now < waitUntil)
                continue;
            string cmd;
            if (lines.TryTake(out cmd))
                waitUntil = Run(cmd.Trim());
            else if (lines.IsCompleted)
                break;
        }
        Engine.ApplicationQuit();
        return 0;
    }

    /// <summary>The scenes' root objects: scene 0 holds GameStart, the game scene (2) its GameModeManager.</summary>
    public static void Start()
    {
        Engine.Scenes[2] = () =>
        {
            // The scene's layout: the notes' spawn points stand above the drums they fall to;
            // the Animal and Hand canvases hold a hit light per drum.
            foreach (string spawn in new[] { "FruitStartPos", "AnimalStartPos", "HandStartPos" })
                GameObject.Find(spawn).transform.position = new Vector3(0, 5, 0);
            GameObject manager = GameObject.Find("GameModeManager");
            for (int i = 0; i < 9; i++)
            {
                manager.transform.Find("AnimalCanvas/BG/HitEffect/" + i);
                manager.transform.Find("HandCanvas/BG/HitEffect/" + i);
            }
            manager.AddComponent<GameModeManager>();
        };
        new GameObject("GameStart").AddComponent<GameStart>();
    }

    public static DateTime Run(string cmd)
    {
        try
        {
            return Do(cmd);
        }
        catch (Exception e)
        {
            Console.WriteLine("! " + cmd + ": " + e.Message);
            return DateTime.MinValue;
        }
    }

    /// <summary>Carries out one typed line; returns when the next one may run.</summary>
    public static DateTime Do(string cmd)
    {
        string[] part = cmd.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (part.Length == 0)
            return DateTime.MinValue;
        switch (part[0])
        {
            case "wait":
                return DateTime.Now.AddSeconds(double.Parse(part[1]));
            case "quit":
                Application.Quit();
                break;
            case "screen":
                Screen();
                break;
            case "hit":
                GameObject.Find("AndroidUnity").SendMessage("AndroidBackFunc",
                    "{\"delayTime\":0,\"command\":144,\"channel\":9,\"note\":" + int.Parse(part[1]) +
                    ",\"dynamics\":100,\"isRight\":true,\"isTimestamp\":false}");
                break;
            case "tap":
                Tap(Find(string.Join(" ", part.Skip(1))));
                // At a person's pace: a button ignores taps during its 0.2 s bounce.
                return DateTime.Now.AddSeconds(0.25);
            case "drag":
                // A finger moved DX pixels across the object: begin, move, end.
                GameObject target = Find(part[1]);
                float dx = float.Parse(part[2]);
                Input.mousePosition = Vector3.zero;
                ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.beginDragHandler);
                Input.mousePosition = new Vector3(dx, 0, 0);
                ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.dragHandler);
                ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
                break;
            case "slide":
                // A slider or scroll bar moved to VALUE.
                GameObject bar = Find(part[1]);
                float value = float.Parse(part[2]);
                if (Get<Slider>(bar.transform) != null)
                    Get<Slider>(bar.transform).value = value;
                else
                    bar.GetComponent<Scrollbar>().value = value;
                break;
            case "network":
                Engine.Network = Network(part[1]);
                break;
            case "type":
                InputField input = Find(part[1]).GetComponent<InputField>();
                EventSystem.current.SetSelectedGameObject(input.gameObject);
                input.text = part.Length > 2 ? part[2] : "";
                input.onEndEdit.Invoke(input.text);
                break;
            default:
                Console.WriteLine("? tap PATH | drag PATH DX | slide PATH VALUE | type PATH TEXT | hit NOTE | network off|on|data | wait SECONDS | screen | quit");
                break;
        }
        return DateTime.MinValue;
    }

    private static void Tap(GameObject go)
    {
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>The last active object in the scene whose path ends with the given segments.</summary>
    public static GameObject Find(string path)
    {
        string[] want = path.Split('/');
        GameObject found = All().LastOrDefault(t => t.gameObject.activeInHierarchy && EndsWith(t, want))?.gameObject;
        if (found == null)
            throw new ArgumentException("no active object " + path);
        return found;
    }

    private static bool EndsWith(Transform t, string[] want)
    {
        for (int i = want.Length - 1; i >= 0; i--, t = t.parent)
            if (t == null || Name(t) != want[i])
                return false;
        return true;
    }

    private static string Name(Transform t)
    {
        return t.name.Replace("(Clone)", "");
    }

    private static IEnumerable<Transform> All()
    {
        var stack = new Stack<Transform>(Engine.Roots.Select(g => g.transform).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t;
            for (int i = t.childCount - 1; i >= 0; i--)
                stack.Push(t.GetChild(i));
        }
    }

    /// <summary>Prints the active windows, the texts shown in them, what can be tapped, toggles on/off, the pictures the code set and the other shown leaves.</summary>
    private static void Screen()
    {
        foreach (BaseUIWindow window in All().Select(t => Get<BaseUIWindow>(t)))
        {
            if (window == null || !window.gameObject.activeInHierarchy)
                continue;
            Console.WriteLine("[" + Name(window.transform) + "]");
            var bare = new List<string>();
            foreach (Transform t in Below(window.transform))
            {
                Text text = Get<Text>(t);
                string digits = Digits(t);
                string shown = text != null && !string.IsNullOrEmpty(text.text) ? ": " + text.text
                    : digits != null ? ": " + digits
                    : Get<Selectable>(t) != null || Get<EventTriggerListener>(t) != null ? " (tap)" : "";
                if (Get<Toggle>(t) != null)
                    shown += Get<Toggle>(t).isOn ? " [on]" : " [off]";
                // A picture the code set: not the placeholder's own blank "sprite", nor a digit's (in its number).
                Sprite sprite = Digits(t.parent) == null ? Get<Image>(t)?.sprite : null;
                if (!string.IsNullOrEmpty(sprite?.name) && sprite.name != "sprite")
                    shown += " [sprite " + sprite.name + "]";
                if (shown != "")
                    Console.WriteLine("  " + Path(t, window.transform) + shown);
                else if (t.childCount == 0)
                    bare.Add(Path(t, window.transform).Substring(Name(window.transform).Length + 1));
            }
            // The shown leaves the code put nothing in (a prefab's own picture, a badge, a tip), on one line.
            if (bare.Count > 0)
                Console.WriteLine("  also shown: " + string.Join(", ", bare));
        }
        Console.WriteLine(".");
    }

    /// <summary>A number drawn with the digit sheets (Image/Score, Image/Num), one child a digit; null when t holds none.</summary>
    private static string Digits(Transform t)
    {
        string digits = "";
        foreach (Transform child in t)
        {
            Sprite sprite = child.gameObject.activeSelf ? Get<Image>(child)?.sprite : null;
            if (sprite == null || !System.Text.RegularExpressions.Regex.IsMatch(sprite.name, "^(Score|Num)_[0-9]$"))
                return null;
            digits += sprite.name[sprite.name.Length - 1];
        }
        return digits.Length > 0 ? digits : null;
    }

    private static IEnumerable<Transform> Below(Transform root)
    {
        foreach (Transform child in root)
        {
            if (!child.gameObject.activeSelf || Get<BaseUIWindow>(child) != null)
                continue;
            yield return child;
            foreach (Transform t in Below(child))
                yield return t;
        }
    }

    private static string Path(Transform t, Transform window)
    {
        string path = Name(t);
        for (t = t.parent; t != null && t != window.parent; t = t.parent)
            path = Name(t) + "/" + path;
        return path;
    }

    /// <summary>Looks a component up without adding it (GetComponent adds a missing one on placeholders).</summary>
    private static T Get<T>(Transform t)
    {
        return t.gameObject.GetComponents<T>().FirstOrDefault();
    }

    /// <summary>The tablet's Wi-Fi lost (off), back (on), or carrier data only (data).</summary>
    private static NetworkReachability Network(string state)
    {
        return state == "off" ? NetworkReachability.NotReachable
            : state == "data" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    private static string Arg(string[] args, string name, string fallback)
    {
        int i = Array.IndexOf(args, name);
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
    }
}
