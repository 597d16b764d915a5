// Host-facing player loop of the UnityEngine stand-in (no Unity counterpart): runs frames in virtual
// time, delivers the lifecycle messages, keeps the scene's objects and carries out Destroy and
// SceneManager.LoadScene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class EngineHost
{
    private static readonly List<GameObject> _objects = new List<GameObject>();
    private static readonly List<(Object obj, double at)> _pendingDestroy = new List<(Object, double)>();
    private static int _assetDepth;
    private static int _suspend;
    private static bool _inFrame;
    private static string _pendingScene;

    // Virtual duration of one frame, in seconds.
    public static float FrameTime { get; set; } = 1f / 30f;

    // Raised once per frame after Update and coroutines, before LateUpdate. Reset drops the handlers.
    public static event Action Frame;

    // Raised by Reset so that other stand-ins can clear their own state.
    internal static event Action Resetting;

    // The last URL given to Application.OpenURL.
    public static string LastOpenedUrl { get; internal set; }

    // Set by Application.Quit.
    public static bool QuitRequested { get; internal set; }

    internal static bool BuildingAsset => _assetDepth > 0;

    // One frame: Start (for what has not started), Update, Invoke calls, coroutines, Frame,
    // LateUpdate, end-of-frame coroutines, then Destroy and a requested scene load take effect.
    public static void RunFrame()
    {
        if (_inFrame) throw new InvalidOperationException("EngineHost.RunFrame called from inside a frame");
        if (_pendingScene != null)
        {
            // Asked between frames: what was destroyed goes first, then the scene loads.
            ProcessDestroys();
            LoadPendingScene();
        }
        _inFrame = true;
        try
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            GameObject[] objs = _objects.ToArray();
            foreach (GameObject go in objs)
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._enableCalled || c._started || c._destroyed) continue;
                    c._started = true;
                    Messages.Call(c, "Start");
                }
            }
            CallAll(objs, "Update");
            Invokes.Run();
            Coroutines.RunFrame();
            foreach (Delegate d in Frame?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try { ((Action)d)(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            CallAll(_objects.ToArray(), "LateUpdate");
            Coroutines.RunEndOfFrame();
            ProcessDestroys();
            Input.EndFrame();
        }
        finally
        {
            _inFrame = false;
        }
        LoadPendingScene();
    }

    // For the SDK stand-ins: runs action once, on the next Frame (an SDK answers asynchronously).
    internal static void Later(Action action)
    {
        Action once = null;
        once = () =>
        {
            Frame -= once;
            action();
        };
        Frame += once;
    }

    public static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++) RunFrame();
    }

    // Runs as many frames as cover the given virtual (unscaled) seconds.
    public static void RunSeconds(float seconds) => RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));

    private static void CallAll(GameObject[] objs, string message)
    {
        foreach (GameObject go in objs)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c._started && c._enableCalled && !c._destroyed) Messages.Call(c, message);
            }
        }
    }

    // Objects created inside build are assets (prefabs): outside the scene, no messages, not found.
    public static GameObject BuildAsset(Func<GameObject> build)
    {
        _assetDepth++;
        try { return build(); }
        finally { _assetDepth--; }
    }

    // For tests: destroys every scene object; clears registries, Frame handlers, time and input.
    public static void Reset()
    {
        foreach (GameObject go in Roots()) DestroyNow(go);
        _objects.Clear();
        _pendingDestroy.Clear();
        _pendingScene = null;
        _suspend = 0;
        _assetDepth = 0;
        Coroutines.Clear();
        Invokes.Clear();
        Frame = null;
        LastOpenedUrl = null;
        QuitRequested = false;
        Time.Reset();
        Input.Reset();
        Resources.Clear();
        SceneManager.Clear();
        PlayerPrefs.DeleteAll();
        Resetting?.Invoke();
    }

    internal static void Register(GameObject go)
    {
        if (!go._isAsset) _objects.Add(go);
    }

    internal static List<GameObject> Roots() => _objects.FindAll(go => !go._destroyed && go._transform?._parent == null);

    internal static Object[] FindObjects(Type type)
    {
        List<Object> found = new List<Object>();
        foreach (GameObject go in _objects)
        {
            if (!go.activeInHierarchy) continue;
            if (type.IsInstanceOfType(go)) found.Add(go);
            found.AddRange(go._components.FindAll(c => !c._destroyed && type.IsInstanceOfType(c)));
        }
        return found.ToArray();
    }

    internal static GameObject FindGameObject(string name)
    {
        int slash = name.IndexOf('/');
        foreach (GameObject go in Roots())
        {
            if (slash < 0)
            {
                GameObject found = FindByName(go, name);
                if (found != null) return found;
            }
            else if (go.name == name.Substring(0, slash) && go.activeInHierarchy)
            {
                Transform t = go._transform.Find(name.Substring(slash + 1));
                if (t != null && t._gameObject.activeInHierarchy) return t._gameObject;
            }
        }
        return null;
    }

    private static GameObject FindByName(GameObject go, string name)
    {
        if (!go._activeSelf) return null;
        if (go.name == name) return go;
        foreach (Transform c in go._transform._children)
        {
            GameObject found = FindByName(c._gameObject, name);
            if (found != null) return found;
        }
        return null;
    }

    // A UnityEngine type of this assembly that GetComponent may add blank.
    internal static bool IsAutoAddable(Type type) => type.Assembly == typeof(EngineHost).Assembly
        && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform)
        && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);

    // Lifecycle ----------------------------------------------------------------------------
    // While suspended (a scene being built, an object being copied) no messages are sent.
    internal static void Suspend() => _suspend++;
    internal static void Resume() => _suspend--;

    // Brings every component of go and its children in line with their active/enabled state:
    // Awake the first time an object is active, then OnEnable; OnDisable when that ends.
    internal static void Refresh(GameObject go)
    {
        if (_suspend > 0 || go._isAsset || go._destroyed) return;
        foreach (Component c in go._components.ToArray()) RefreshComponent(c);
        foreach (Transform child in go._transform._children.ToArray()) Refresh(child._gameObject);
    }

    internal static void ComponentAdded(Component c) => RefreshComponent(c);

    internal static void RefreshComponent(Component c)
    {
        GameObject go = c._gameObject;
        if (_suspend > 0 || go._isAsset || go._destroyed || c._destroyed) return;
        bool active = go.activeInHierarchy;
        if (active && !c._awoken)
        {
            c._awoken = true;
            Messages.Call(c, "Awake");
            if (c._destroyed) return;
            active = go.activeInHierarchy;
        }
        bool enable = active && (!(c is Behaviour b) || b._enabled);
        if (enable != c._enableCalled)
        {
            c._enableCalled = enable;
            Messages.Call(c, enable ? "OnEnable" : "OnDisable");
        }
        // Coroutines end with their object's deactivation.
        if (!go.activeInHierarchy && c is MonoBehaviour mb) Coroutines.Stop(mb, co => true);
    }

    // Destruction --------------------------------------------------------------------------
    internal static void ScheduleDestroy(Object obj, float delay)
    {
        if ((object)obj != null && !obj._destroyed) _pendingDestroy.Add((obj, Time._time + delay));
    }

    private static void ProcessDestroys()
    {
        foreach (var entry in _pendingDestroy.ToArray())
        {
            if (Time._time < entry.at - 1e-7) continue;
            _pendingDestroy.Remove(entry);
            DestroyNow(entry.obj);
        }
    }

    // OnDisable then OnDestroy (only where Awake ran) for the object and its children.
    internal static void DestroyNow(Object obj)
    {
        if ((object)obj == null || obj._destroyed) return;
        if (obj is GameObject go)
        {
            Disable(go);
            DestroyTree(go);
            go._transform._parent?._children.Remove(go._transform);
            go._transform._parent = null;
        }
        else if (obj is Component c && !(obj is Transform))
        {
            DestroyComponent(c);
            c._gameObject._components.Remove(c);
        }
        else obj._destroyed = true;
    }

    private static void Disable(GameObject go)
    {
        foreach (Component c in go._components.ToArray())
        {
            if (!c._enableCalled || c._destroyed) continue;
            c._enableCalled = false;
            Messages.Call(c, "OnDisable");
        }
        foreach (Transform child in go._transform._children.ToArray()) Disable(child._gameObject);
    }

    private static void DestroyTree(GameObject go)
    {
        go._destroyed = true;
        foreach (Component c in go._components.ToArray()) DestroyComponent(c);
        foreach (Transform child in go._transform._children.ToArray()) DestroyTree(child._gameObject);
        _objects.Remove(go);
    }

    private static void DestroyComponent(Component c)
    {
        if (c._destroyed) return;
        if (c._enableCalled)
        {
            c._enableCalled = false;
            Messages.Call(c, "OnDisable");
        }
        if (c is MonoBehaviour mb)
        {
            Coroutines.Stop(mb, co => true);
            Invokes.Cancel(mb);
        }
        if (c._awoken) Messages.Call(c, "OnDestroy");
        c._destroyed = true;
    }

    internal static void KeepOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?._gameObject;
        if ((object)go != null) go._transform.root._gameObject._keepOnLoad = true;
    }

    // Scenes -------------------------------------------------------------------------------
    // Unity loads a scene on the next frame: here at the end of the current frame, or at the start
    // of the next RunFrame when asked between frames.
    internal static void RequestScene(string name) => _pendingScene = name;

    private static void LoadPendingScene()
    {
        while (_pendingScene != null)
        {
            string name = _pendingScene;
            _pendingScene = null;
            Action build = SceneManager.Builder(name);
            if (build == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                continue;
            }
            foreach (GameObject root in Roots())
            {
                if (!root._keepOnLoad) DestroyNow(root);
            }
            _pendingDestroy.RemoveAll(e => e.obj._destroyed);
            SceneManager.SetActive(name);
            // Built with messages held back, so that Awake sees the fields the builder sets.
            Suspend();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Resume(); }
            foreach (GameObject root in Roots()) Refresh(root);
        }
    }
}
