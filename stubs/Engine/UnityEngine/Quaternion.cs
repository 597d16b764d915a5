// Stand-in for UnityEngine.Quaternion (Unity core module): rotations; Euler angles in degrees are
// applied about Z, then X, then Y, as in Unity.
using System;

namespace UnityEngine;

[Serializable]
public struct Quaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        Vector3 n = axis.normalized;
        double half = angle * Math.PI / 360.0;
        float s = (float)Math.Sin(half);
        return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    // The inverse of Euler: R = Ry * Rx * Rz.
    public Vector3 eulerAngles
    {
        get
        {
            double sinX = 2.0 * (w * x - y * z);
            if (Math.Abs(sinX) >= 0.99999)
            {
                return new Vector3(Deg(Math.Sign(sinX) * Math.PI / 2.0), Deg(Math.Atan2(2.0 * (w * y - x * z), 1.0 - 2.0 * (y * y + z * z))), 0f);
            }
            return new Vector3(Deg(Math.Asin(sinX)), Deg(Math.Atan2(2.0 * (w * y + x * z), 1.0 - 2.0 * (x * x + y * y))),
                Deg(Math.Atan2(2.0 * (w * z + x * y), 1.0 - 2.0 * (x * x + z * z))));
        }
    }

    // Degrees in [0, 360).
    private static float Deg(double radians)
    {
        double deg = radians * 180.0 / Math.PI % 360.0;
        if (deg < 0) deg += 360.0;
        return deg > 359.9995 ? 0f : (float)deg;
    }

    public static Quaternion Inverse(Quaternion q)
    {
        float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
        return n == 0f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new Vector3(q.x, q.y, q.z);
        Vector3 t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }
}
