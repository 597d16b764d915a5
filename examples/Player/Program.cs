/*
 * The Unity player's part: starts the game server stand-in on SLOTS_SERVER with README's settings,
 * registers the project's scenes and views, loads the start scene named on the command line
 * (MobileStartPoint by default, WebStartPoint for the web program), runs frames paced to the clock
 * and reads typed lines standing in for the touch screen (see Touch).
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        GameServer.Server server = new GameServer.Server();
        server.ReadSettings();
        server.Start();
        Touch.Server = server;

        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : Scenes.MobileStart);

        Stopwatch clock = Stopwatch.StartNew();
        double frames = 0, waitUntil = 0;
        while (!EngineHost.QuitRequested)
        {
            EngineHost.RunFrame();
            frames++;
            double ahead = frames * EngineHost.FrameTime - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));

            if (frames * EngineHost.FrameTime < waitUntil || !lines.TryTake(out string typed)) continue;
            try
            {
                float wait = Touch.Run(typed, text => Console.Write(text.EndsWith("\n") ? text : text + "\n"));
                if (wait < 0) break;
                waitUntil = frames * EngineHost.FrameTime + wait;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        server.Stop();
        return 0;
    }
}
