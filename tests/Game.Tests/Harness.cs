using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as the player does: the server stand-in in this process, a fresh data root,
/// the root object "GameStart", frames, and the player's own typed commands.
/// </summary>
public static class Harness
{
    // The client connects to the classroom on port 9999 (src/SocketUnity.cs); other runs side by side
    // set DRUM_TEST_PORT / DRUM_TEST_SOCKET.
    public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("DRUM_TEST_PORT") ?? "18089");
    public static readonly int SocketPort = int.Parse(Environment.GetEnvironmentVariable("DRUM_TEST_SOCKET") ?? "9999");
    public static string Root;
    private static bool serverUp;
    private static List<KeyValuePair<FieldInfo, object>> statics;

    /// <summary>Starts the program on a fresh data root and runs it to the login screen.</summary>
    public static void Boot(string apkVersion = "1.0.0", string root = null)
    {
        if (!serverUp)
        {
            // The test runner runs each test, and so the program's frames, on a thread-pool worker, and its
            // message loop holds another: on two cores that was the pool's whole floor, so a read the engine
            // queued (the chart at the loading screen's 50 %) waited for the pool to add a thread, past the
            // scene's start. The floor is raised by those two: the player runs its frames on its own thread.
            ThreadPool.GetMinThreads(out int workers, out int io);
            ThreadPool.SetMinThreads(workers + 2, io);
            StandInServer.Program.Start(Port, SocketPort);
            serverUp = true;
        }
        // A fresh tablet starts a new test: the server's state goes back to its data set (users,
        // plays, sessions), so no test sees another's. A restart of the same tablet keeps it.
        lock (StandInServer.Store.Gate)
        {
            if (root == null)
            {
                StandInServer.Store.Plays.Clear();
                StandInServer.Store.Users.Clear();
                StandInServer.Store.Sessions.Clear();
                StandInServer.Store.Songs.Clear();
                StandInServer.Store.Load(StandInServer.Program.FindData());
            }
        }
        StandInServer.Store.ApkVersion = apkVersion;
        Engine.Reset();
        ResetStatics();
        Root = root ?? Directory.CreateTempSubdirectory("drum").FullName + "/";
        Directory.CreateDirectory(Root + "LorbeTra");
        string server = "http://127.0.0.1:" + Port + "/";
        File.WriteAllText(Root + "LorbeTra/ip.txt", server + "\n" + server + "download/\n");
        Engine.Init(Root, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        Program.Start();
        Until(() => Shown("LoginWindow") || Shown("StartWindow") && apkVersion != "1.0.0");
    }

    /// <summary>Whether the object at PATH exists and is shown.</summary>
    public static bool Active(string path)
    {
        try
        {
            return Program.Find(path) != null;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    /// <summary>Logs in with the keypad as a player would and waits for the main menu.</summary>
    public static void Login(string account = "13800000000", string password = "123456")
    {
        Do("tap LoginWindow/Btn_Login");
        Type(account);
        Do("tap LoginBg/Password");
        Type(password);
        Do("tap LoginWindow/Btn_Sure");
        Until(() => Shown("MainWindow"));
    }

    /// <summary>Types digits on the login keypad.</summary>
    public static void Type(string digits)
    {
        foreach (char c in digits)
            Do("tap LoginBg/Num/" + c);
    }

    /// <summary>A typed player command; a failing one throws.</summary>
    public static void Do(string command)
    {
        Program.Do(command);
        // At a person's pace: a button ignores taps during its 0.2 s bounce.
        Frames(15);
    }

    public static bool Shown(string window)
    {
        return UIManager.GetInstance().WindowIsShow(window);
    }

    public static T Window<T>() where T : BaseUIWindow
    {
        return (T)UIManager.GetInstance().GetWindowByName(typeof(T).Name);
    }

    public static string Text(string path)
    {
        return Program.Find(path).GetComponent<Text>().text;
    }

    public static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(dt);
    }

    /// <summary>
    /// Runs frames at the real pace until the condition holds (HTTP and downloads complete on their own
    /// threads, so the game's clock must not run ahead of them).
    /// </summary>
    public static void Until(Func<bool> condition, int seconds = 20, float dt = 0.02f)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end)
                throw new TimeoutException("condition not reached; open: " + string.Join(",", Open()));
            Engine.Frame(dt);
            Thread.Sleep((int)(dt * 1000));
        }
    }

    public static IEnumerable<string> Open()
    {
        var stack = new Stack<Transform>(Engine.Roots.Select(r => r.transform));
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            foreach (BaseUIWindow w in t.gameObject.GetComponents<BaseUIWindow>())
                if (w.gameObject.activeInHierarchy)
                    yield return w.name;
            foreach (Transform c in t)
                stack.Push(c);
        }
    }

    /// <summary>Credits an account on the server stand-in (its test-only billing call).</summary>
    public static void Credit(string account, int coins, int gameCoins, int vipDays)
    {
        using (var http = new HttpClient())
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "account", account }, { "coins", "" + coins }, { "gameCoins", "" + gameCoins }, { "vipDays", "" + vipDays }
            });
            http.PostAsync("http://127.0.0.1:" + Port + "/stand-in/credit", form).Result.EnsureSuccessStatusCode();
        }
    }

    /// <summary>
    /// Puts every static field of the program back to its first value, as a new process would have
    /// it (singletons, managers, the message routes, the song state).
    /// </summary>
    private static void ResetStatics()
    {
        if (statics == null)
        {
            statics = new List<KeyValuePair<FieldInfo, object>>();
            var types = typeof(GameStart).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
            types.AddRange(types.Select(t => t.BaseType).Where(b => b != null && b.IsConstructedGenericType && b.Assembly == typeof(GameStart).Assembly).Distinct().ToList());
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral)
                        statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
            return;
        }
        foreach (var s in statics)
        {
            if (!s.Key.IsInitOnly)
                s.Key.SetValue(null, Copy(s.Value));
            else if (s.Key.GetValue(null) is IDictionary d)
                d.Clear();
        }
    }

    private static object Copy(object value)
    {
        if (value is Array a)
            return a.Clone();
        if (value is ICollection && value.GetType().IsGenericType)
            return Activator.CreateInstance(value.GetType(), value);
        return value;
    }
}
