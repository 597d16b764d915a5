// Stand-in for UnityEngine.Input and KeyCode (Unity core module): the host sets the pointer
// (mousePosition, SetMouseButton); a press or release shows during the next frame only.
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode { None = 0, Mouse0 = 323 }

public static class Input
{
    private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
    private static readonly List<(KeyCode key, bool pressed)> _pending = new List<(KeyCode, bool)>();
    private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
    private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();

    // Where the pointer is, in screen pixels (set by the host).
    public static Vector3 mousePosition { get; set; }

    // Host: presses (true) or releases (false) a mouse button before the next frame.
    public static void SetMouseButton(int button, bool pressed) => _pending.Add((KeyCode.Mouse0 + button, pressed));

    public static bool GetMouseButtonDown(int button) => _down.Contains(KeyCode.Mouse0 + button);
    public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

    internal static void BeginFrame()
    {
        foreach (var (key, pressed) in _pending)
        {
            if (pressed) { _down.Add(key); _held.Add(key); }
            else { _up.Add(key); _held.Remove(key); }
        }
        _pending.Clear();
    }

    internal static void EndFrame()
    {
        _down.Clear();
        _up.Clear();
    }

    internal static void Reset()
    {
        EndFrame();
        _held.Clear();
        _pending.Clear();
        mousePosition = Vector3.zero;
    }
}
