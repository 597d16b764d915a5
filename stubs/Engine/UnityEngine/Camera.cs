// Stand-in for UnityEngine.Camera, Collider, Collider2D, BoxCollider2D (Unity core and physics modules)
// and GUILayout (IMGUI module): components that keep their settings; nothing is drawn or simulated.
namespace UnityEngine;

public sealed class Camera : Behaviour
{
    // The first enabled camera of an active object tagged "MainCamera", as in Unity.
    public static Camera main => System.Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.tag == "MainCamera");

    // Screen pixels and world units coincide (no projection is simulated).
    public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
}

public class Collider : Component
{
}

public class Collider2D : Behaviour
{
}

public class BoxCollider2D : Collider2D
{
}

// Stand-in for UnityEngine.GUILayout (IMGUI module): lays nothing out.
public static class GUILayout
{
    public static void Space(float pixels) { }
}
