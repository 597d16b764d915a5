// Stand-in for UnityEngine.Object (Unity core module): names, Instantiate, Destroy, DontDestroyOnLoad,
// FindObjectsOfType, and the rule that a destroyed object compares equal to null.
using System;

namespace UnityEngine;

public class Object
{
    private static int _nextId;
    [NonSerialized] internal bool _destroyed;
    [NonSerialized] private int _id = ++_nextId;
    internal string _name = "";

    public virtual string name { get => _name; set => _name = value; }

    internal void AssignId() => _id = ++_nextId;

    public override string ToString() => name + " (" + GetType().Name + ")";
    public override int GetHashCode() => _id;
    public override bool Equals(object other) => (other == null || other is Object) && Same(this, other as Object);

    private static bool Alive(Object o) => (object)o != null && !o._destroyed;
    private static bool Same(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);

    public static bool operator ==(Object a, Object b) => Same(a, b);
    public static bool operator !=(Object a, Object b) => !Same(a, b);
    public static implicit operator bool(Object o) => Alive(o);

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays);

    // Takes effect at the end of the frame (or after t seconds); DestroyImmediate at once.
    public static void Destroy(Object obj) => EngineHost.ScheduleDestroy(obj, 0f);
    public static void Destroy(Object obj, float t) => EngineHost.ScheduleDestroy(obj, t);
    public static void DestroyObject(Object obj) => EngineHost.ScheduleDestroy(obj, 0f);
    public static void DestroyObject(Object obj, float t) => EngineHost.ScheduleDestroy(obj, t);
    public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
    public static void DontDestroyOnLoad(Object target) => EngineHost.KeepOnLoad(target);

    // Components (or GameObjects) of the scene's active objects.
    public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(EngineHost.FindObjects(typeof(T)), o => (T)o);
}
