/*
 * Runs the program as the Player does, for the tests: the server stand-in in-process on a free
 * port (SLOTS_SERVER points at it), the engine stand-in reset, the project's scenes registered and
 * a start scene loaded; frames run until what a test waits for shows.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly GameServer.Server Server = new GameServer.Server("http://127.0.0.1:0", 1);
    private readonly string _scene;

    public Game(string scene = Scenes.MobileStart)
    {
        _scene = scene;
        Server.Start();
        Environment.SetEnvironmentVariable("SLOTS_SERVER", Server.Address);
        EngineHost.Reset();
        // A first run signs in as a device (the login kind is a static that outlives the reset).
        PlatformsHelper.SetPlatformLogin(MobilePlatformLogin.Android);
        Scenes.Register();
        SceneManager.LoadScene(scene);
    }

    // Runs frames (the server answering meanwhile) until shown is true; fails after 20 s of real time.
    public void Until(Func<bool> shown)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!shown())
        {
            if (clock.Elapsed.TotalSeconds >= 20)
                Assert.Fail("timed out; showing " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.EndsWith("(Clone)")).Select(t => t.name))
                    + "; last requests " + string.Join(", ", Server.Requests.TakeLast(6).Select(r => r.Action + " " + r.Status)));
            EngineHost.RunFrame();
            Thread.Sleep(1);
        }
    }

    public void Wait(float seconds)
    {
        float end = Time.time + seconds;
        Until(() => Time.time >= end);
    }

    public static string Text(string name)
    {
        GameObject go = Touch.Find(name);
        Assert.True(go != null, "no active " + name);
        return Touch.Text(go);
    }

    public static int Count(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.activeInHierarchy && t.name == name);
    }

    // A returning player of level 20 (every slot of that level open) with a million coins, stored
    // before the start signs in: the device, or the Facebook stand-in's user in the web program.
    public void Veteran(Action<GameServer.Player> setup = null)
    {
        GameServer.Player me = new GameServer.Player
        {
            UserId = _scene == Scenes.WebStart ? "10000000000001" : SystemInfo.deviceUniqueIdentifier, Name = "Guest", Balance = 1000000, Level = 20,
            Experience = GameServer.Server.LevelStart(20), Created = Server.Now, LastSeen = Server.Now, FacebookRewarded = true,
        };
        if (setup != null) setup(me);
        Server.WithState(s => s.Players[me.UserId] = me);
    }

    // The active lobby icon (mobile or web) of the game, or null.
    public static T IconOf<T>(GameName name) where T : Icon
    {
        System.Reflection.FieldInfo game = typeof(Icon).GetField("_iconGameName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(i => (GameName)game.GetValue(i) == name);
    }

    // The game's log (stderr) while act runs and until the log holds until.
    public string Logged(Action act, string until)
    {
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter console = Console.Error;
        Console.SetError(log);
        try
        {
            act();
            Until(() => log.ToString().Contains(until));
        }
        finally
        {
            Console.SetError(console);
        }
        return log.ToString();
    }

    public int Received(string action)
    {
        return Server.RequestsOf(action).Length;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Server.Stop();
    }
}
