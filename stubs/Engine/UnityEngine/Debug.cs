// Stand-in for UnityEngine.Debug (Unity core module): Log writes to Console.Out; warnings, errors and
// exceptions to Console.Error.
using System;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
    public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + (message ?? "Null"));
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + (message ?? "Null"));
    public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
}
