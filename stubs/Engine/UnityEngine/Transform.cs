// Stand-in for UnityEngine.Transform (Unity core module): parent/child hierarchy, sibling order and
// position/rotation/scale composed from the parents (plain geometry, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    [NonSerialized] internal Transform _parent;
    [NonSerialized] internal List<Transform> _children = new List<Transform>();
    internal Vector3 _localPosition;
    internal Quaternion _localRotation = Quaternion.identity;
    internal Vector3 _localScale = Vector3.one;

    protected internal Transform() { }

    internal virtual Vector3 GetLocalPosition() => _localPosition;
    internal virtual void SetLocalPosition(Vector3 value) => _localPosition = value;

    // Hands place, children and geometry over to the transform that replaces this one.
    internal void MoveTo(Transform other)
    {
        other._localRotation = _localRotation;
        other._localScale = _localScale;
        other._parent = _parent;
        if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = other;
        other.SetLocalPosition(GetLocalPosition());
        other._children = _children;
        foreach (Transform c in _children) c._parent = other;
        _children = new List<Transform>();
        _parent = null;
    }

    public Transform parent { get => _parent; set => SetParent(value, true); }

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (_destroyed || ReferenceEquals(p, _parent)) return;
        for (Transform t = p; t != null; t = t._parent) if (ReferenceEquals(t, this)) return;
        Vector3 worldPos = position;
        Quaternion worldRot = rotation;
        _parent?._children.Remove(this);
        _parent = p;
        p?._children.Add(this);
        // Only world position and rotation are kept. Unity also adjusts local scale to keep the
        // world scale, but here _localScale stays as it was, so a scaled new parent changes the
        // object's size.
        if (worldPositionStays)
        {
            rotation = worldRot;
            position = worldPos;
        }
        EngineHost.Refresh(_gameObject);
    }

    public Transform root => _parent == null ? this : _parent.root;
    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];

    // A direct child by name, or a path "A/B" of children.
    public Transform Find(string n)
    {
        Transform current = this;
        foreach (string part in n.Split('/'))
        {
            current = current?._children.Find(c => !c._destroyed && c.name == part);
        }
        return current;
    }

    /// <summary>
    /// A root gives 0 here, unlike Unity, which returns its index among the scene's root objects.
    /// </summary>
    public int GetSiblingIndex() => _parent != null ? _parent._children.IndexOf(this) : 0;

    public void SetSiblingIndex(int index)
    {
        // A root object keeps its place here, unlike Unity, which reorders it among the scene's
        // roots.
        if (_parent == null) return;
        List<Transform> list = _parent._children;
        list.Remove(this);
        list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
    }

    public void SetAsFirstSibling() => SetSiblingIndex(0);
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

    public Vector3 localPosition { get => GetLocalPosition(); set => SetLocalPosition(value); }
    public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
    public Vector3 localScale { get => _localScale; set => _localScale = value; }
    public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

    public Vector3 position
    {
        get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
        set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
        set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

    public Vector3 TransformPoint(Vector3 p)
    {
        Vector3 r = localPosition + _localRotation * Vector3.Scale(_localScale, p);
        return _parent == null ? r : _parent.TransformPoint(r);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        Vector3 local = _parent == null ? p : _parent.InverseTransformPoint(p);
        Vector3 d = Quaternion.Inverse(_localRotation) * (local - localPosition);
        return new Vector3(Div(d.x, _localScale.x), Div(d.y, _localScale.y), Div(d.z, _localScale.z));
    }

    private static float Div(float a, float b) => b == 0f ? a : a / b;

    // Rotates about the object's own axes by Euler angles in degrees.
    public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);
    public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
}
