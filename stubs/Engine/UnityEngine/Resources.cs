// Stand-in for UnityEngine.Resources (Unity core module): assets come from a registry the start fills
// (Register); a Sprite or Texture nobody registered is a blank placeholder named after its path.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class Resources
{
    private static readonly List<(string path, Object asset)> _assets = new List<(string, Object)>();
    private static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();

    // Registers an asset under a Resources path such as "Prefabs/FakeTile" or "Symbols/Cats/Cats_0".
    public static void Register(string path, Object asset) => _assets.Add((path.Trim('/'), asset));

    // The asset registered last under the path (a prefab's component when T is one).
    public static T Load<T>(string path) where T : Object
    {
        path = path.Trim('/');
        T found = null;
        foreach (var entry in _assets)
        {
            if (entry.path == path) found = Match<T>(entry.asset) ?? found;
        }
        return found ?? Placeholder<T>(path);
    }

    // Every registered asset of type T at the path or under the folder it names, in registration order.
    public static T[] LoadAll<T>(string path) where T : Object
    {
        path = path.Trim('/');
        List<T> found = new List<T>();
        foreach (var entry in _assets)
        {
            T match = Match<T>(entry.asset);
            if (match != null && (path.Length == 0 || entry.path == path || entry.path.StartsWith(path + "/", StringComparison.Ordinal))) found.Add(match);
        }
        return found.ToArray();
    }

    public static AsyncOperation UnloadUnusedAssets()
    {
        AsyncOperation op = new AsyncOperation();
        op.SetDone();
        return op;
    }

    private static T Match<T>(Object asset) where T : Object
    {
        if (asset is T t && t) return t;
        return asset is GameObject go && go ? go.Find(typeof(T)) as T : null;
    }

    private static T Placeholder<T>(string path) where T : Object
    {
        bool sprite = typeof(T) == typeof(Sprite);
        if (!sprite && typeof(T) != typeof(Texture) && typeof(T) != typeof(Texture2D)) return null;
        string key = typeof(T).Name + ":" + path;
        if (!_placeholders.TryGetValue(key, out Object result))
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Texture2D tex = new Texture2D(100, 100) { name = name };
            result = sprite ? Sprite.Create(tex, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f)) : tex;
            result.name = name;
            _placeholders[key] = result;
        }
        return (T)result;
    }

    internal static void Clear()
    {
        _assets.Clear();
        _placeholders.Clear();
    }
}
