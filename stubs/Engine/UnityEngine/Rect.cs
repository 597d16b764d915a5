// Stand-in for UnityEngine.Rect (Unity core module): an axis-aligned rectangle.
using System;

namespace UnityEngine;

[Serializable]
public struct Rect
{
    public float x;
    public float y;
    public float width;
    public float height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
    public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
    /// <summary>
    /// Negative sizes are ordered here, unlike Unity, where xMin is always x and xMax is x + width.
    /// </summary>
    public float xMin => Math.Min(x, x + width);
    public float yMin => Math.Min(y, y + height);
    public float xMax => Math.Max(x, x + width);
    public float yMax => Math.Max(y, y + height);

    public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;

    public override string ToString() => "(x:" + x.ToString("F2") + ", y:" + y.ToString("F2") + ", width:" + width.ToString("F2") + ", height:" + height.ToString("F2") + ")";
}
