// Stand-in for UnityEngine.Application, RuntimePlatform, Screen and SystemInfo
// (Unity core module): values the host may set; OpenURL and Quit are recorded on EngineHost.
using System;

namespace UnityEngine;

public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

public static class Application
{
    // The host picks the platform: Android for the mobile start, WebGLPlayer for the web one.
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
    public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
    public static string version { get; set; } = "1.0.0";
    public static string identifier { get; set; } = "com.example.slots";
    public static string absoluteURL { get; set; } = "";

    public static void OpenURL(string url)
    {
        EngineHost.LastOpenedUrl = url;
        Debug.Log("Application.OpenURL: " + url);
    }

    // Sets EngineHost.QuitRequested; the host ends the program.
    public static void Quit()
    {
        EngineHost.QuitRequested = true;
        Debug.Log("Application.Quit");
    }
}

public static class Screen
{
    public static int width { get; set; } = 1920;
    public static int height { get; set; } = 1080;
    public static bool fullScreen { get; set; }
}

public static class SystemInfo
{
    // Settable so that a host or test can sign in as another device.
    public static string deviceUniqueIdentifier { get; set; } = "standin-" + StableHash(Environment.MachineName);
    public static string deviceName { get; set; } = Environment.MachineName;

    private static string StableHash(string text)
    {
        uint h = 2166136261;
        foreach (char c in text) h = (h ^ c) * 16777619;
        return h.ToString("x8");
    }
}
