// Stand-in for UnityEngine.PlayerPrefs (Unity core module): an in-memory store.
using System.Collections.Generic;

namespace UnityEngine;

public static class PlayerPrefs
{
    private static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

    public static void SetInt(string key, int value) => _ints[key] = value;
    public static int GetInt(string key) => GetInt(key, 0);
    public static int GetInt(string key, int defaultValue) => _ints.TryGetValue(key, out int v) ? v : defaultValue;
    public static bool HasKey(string key) => _ints.ContainsKey(key);
    public static void DeleteAll() => _ints.Clear();
}
