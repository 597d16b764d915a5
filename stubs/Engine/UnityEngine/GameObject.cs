// Stand-in for UnityEngine.GameObject (Unity core module): a named object holding components, its
// active state and a Transform; EngineHost delivers the lifecycle messages.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object
{
    [NonSerialized] internal List<Component> _components = new List<Component>();
    [NonSerialized] internal bool _activeSelf = true;
    [NonSerialized] internal bool _isAsset = EngineHost.BuildingAsset;
    [NonSerialized] internal bool _keepOnLoad;
    [NonSerialized] internal Transform _transform;
    [NonSerialized] internal string _tag = "Untagged";

    public GameObject() : this("New Game Object") { }

    public GameObject(string name, params Type[] components)
    {
        _name = name;
        SetTransform(new Transform());
        EngineHost.Register(this);
        foreach (Type t in components ?? Type.EmptyTypes) AddComponent(t);
    }

    // For Instantiate, which adds a copy of the original's Transform.
    internal GameObject(bool bare) => EngineHost.Register(this);

    internal void SetTransform(Transform t)
    {
        t._gameObject = this;
        _components.Insert(0, t);
        _transform = t;
    }

    public Transform transform => _transform;
    public GameObject gameObject => this;
    /// <summary>
    /// Any string is stored here, unlike Unity, whose setter throws for a tag not defined in the
    /// project's tag list.
    /// </summary>
    public string tag { get => _tag; set => _tag = value; }
    public bool activeSelf => _activeSelf;

    public bool activeInHierarchy
    {
        get
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (t._gameObject._destroyed || !t._gameObject._activeSelf) return false;
            }
            return true;
        }
    }

    public void SetActive(bool value)
    {
        if (_destroyed || _activeSelf == value) return;
        _activeSelf = value;
        EngineHost.Refresh(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        if (componentType == typeof(Transform)) return _transform;
        if (componentType == typeof(RectTransform)) return ToRectTransform();
        Component c = (Component)Activator.CreateInstance(componentType, true);
        c._gameObject = this;
        _components.Add(c);
        EngineHost.ComponentAdded(c);
        return c;
    }

    // Adding a RectTransform replaces the plain Transform, keeping its place and children.
    private RectTransform ToRectTransform()
    {
        if (_transform is RectTransform existing) return existing;
        Transform old = _transform;
        RectTransform rt = new RectTransform();
        _components.Remove(old);
        SetTransform(rt);
        old.MoveTo(rt);
        old._destroyed = true;
        return rt;
    }

    // A stand-in (Stubs assembly) component the object lacks is added blank, as the editor's prefab
    // would hold it; project components never are.
    public T GetComponent<T>() => (T)(object)GetOrAdd(Find(typeof(T)), typeof(T));

    public T[] GetComponents<T>()
    {
        List<T> list = new List<T>();
        foreach (Component c in _components) if (!c._destroyed && c is T t) list.Add(t);
        return list.ToArray();
    }

    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetOrAdd(FindInChildren(typeof(T), includeInactive), typeof(T));

    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
        List<T> list = new List<T>();
        Collect(list, includeInactive);
        return list.ToArray();
    }

    private Component GetOrAdd(Component found, Type type)
    {
        if (found == null && !_destroyed && EngineHost.IsAutoAddable(type)) found = AddComponent(type);
        return found;
    }

    internal Component Find(Type type)
    {
        foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
        return null;
    }

    private Component FindInChildren(Type type, bool includeInactive)
    {
        if (!includeInactive && !activeInHierarchy) return null;
        Component c = Find(type);
        foreach (Transform child in _transform._children.ToArray())
        {
            if (c == null) c = child._gameObject.FindInChildren(type, includeInactive);
        }
        return c;
    }

    private void Collect<T>(List<T> list, bool includeInactive)
    {
        if (!includeInactive && !activeInHierarchy) return;
        list.AddRange(GetComponents<T>());
        foreach (Transform child in _transform._children.ToArray()) child._gameObject.Collect(list, includeInactive);
    }

    // The first active object so named, or the object at a path "Root/Child/...".
    public static GameObject Find(string name) => EngineHost.FindGameObject(name);
}
