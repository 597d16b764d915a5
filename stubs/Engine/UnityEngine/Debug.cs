// Stand-in for UnityEngine.Debug (Unity core module): every line goes to Console.Error, the player's log (the screen is
// the Player's stdout): messages as they are, warnings, errors and exceptions marked.
using System;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message ?? "Null");
    public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + (message ?? "Null"));
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + (message ?? "Null"));
    public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
}
