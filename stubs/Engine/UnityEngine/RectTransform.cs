// Stand-in for UnityEngine.RectTransform (Unity core module): the rectangle of UI objects. Anchors,
// pivot, sizeDelta and anchoredPosition follow Unity's geometry: the rect's size is the parent's
// size times (anchorMax - anchorMin) plus sizeDelta; localPosition is the anchor reference point in
// the parent's rect plus anchoredPosition. No layout engine runs.
using System;

namespace UnityEngine;

public sealed class RectTransform : Transform
{
    internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
    internal Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
    internal Vector2 _pivot = new Vector2(0.5f, 0.5f);
    internal Vector2 _sizeDelta = new Vector2(100f, 100f);
    internal Vector2 _anchoredPosition;
    internal float _z;

    internal RectTransform() { }

    private Vector2 ParentSize() => _parent is RectTransform p ? p.rect.size : Vector2.zero;

    private Vector2 AnchorReference()
    {
        if (!(_parent is RectTransform p)) return Vector2.zero;
        Rect pr = p.rect;
        return new Vector2(pr.x + pr.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x), pr.y + pr.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
    }

    internal override Vector3 GetLocalPosition()
    {
        Vector2 r = AnchorReference() + _anchoredPosition;
        return new Vector3(r.x, r.y, _z);
    }

    internal override void SetLocalPosition(Vector3 value)
    {
        _anchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
        _z = value.z;
    }

    public Rect rect
    {
        get
        {
            Vector2 ps = ParentSize();
            float w = ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
            float h = ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
            return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
        }
    }

    public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }
    public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
    public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
    public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
    public Vector2 pivot { get => _pivot; set => _pivot = value; }
}
