// Stand-in for UnityEngine.SceneManagement (Unity core module): scenes are built by code that the
// start registers under a name; LoadScene (carried out by EngineHost on the next frame boundary)
// destroys the roots DontDestroyOnLoad did not keep, then runs that builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal Scene(string name) => this.name = name;

    public string name { get; }

    public GameObject[] GetRootGameObjects() => EngineHost.Roots().ToArray();
}

public static class SceneManager
{
    private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
    private static Scene _active;

    // Registers the code that builds a scene (the start fills this).
    public static void RegisterScene(string name, Action build) => _builders[name] = build;

    public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);

    public static Scene GetActiveScene() => _active;

    internal static Action Builder(string name) => _builders.TryGetValue(name, out Action build) ? build : null;

    internal static void SetActive(string name) => _active = new Scene(name);

    internal static void Clear()
    {
        _builders.Clear();
        _active = default(Scene);
    }
}
