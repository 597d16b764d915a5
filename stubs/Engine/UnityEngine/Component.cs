// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity core module): something attached
// to a GameObject; Behaviour adds the enabled switch that gates OnEnable/OnDisable and Update.
using System;

namespace UnityEngine;

public class Component : Object
{
    [NonSerialized] internal GameObject _gameObject;
    // Lifecycle state kept by EngineHost.
    [NonSerialized] internal bool _awoken;
    [NonSerialized] internal bool _enableCalled;
    [NonSerialized] internal bool _started;

    public GameObject gameObject => _gameObject;
    public Transform transform => _gameObject?._transform;
    /// <summary>
    /// A component with no GameObject keeps its name itself in this stub, while in Unity every
    /// component belongs to a GameObject and shares that object's name.
    /// </summary>
    public override string name { get => _gameObject != null ? _gameObject.name : _name; set { if (_gameObject != null) _gameObject.name = value; else _name = value; } }

    public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

    public T GetComponent<T>() => _gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
    public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    [NonSerialized] internal bool _enabled = true;

    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value) return;
            _enabled = value;
            EngineHost.RefreshComponent(this);
        }
    }

    public bool isActiveAndEnabled => _enabled && _gameObject.activeInHierarchy;
}
