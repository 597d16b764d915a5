/*
 * The start's few helpers for building views in code where Unity would load the editor's scenes
 * and prefabs: blank objects named after the fields that hold them, prefabs, clips, and the
 * editor's button wiring (persistent listeners, which Instantiate copies and remaps).
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

internal static class V
{
    private static Transform T(Object parent)
    {
        if (parent is GameObject go) return go.transform;
        if (parent is Component c) return c.transform;
        return null;
    }

    // A new active UI object under parent (a root when parent is null).
    public static GameObject Go(string name, Object parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(T(parent), false);
        return go;
    }

    public static T Add<T>(string name, Object parent) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    // count objects named name_0 … with a T each.
    public static T[] Many<T>(string name, Object parent, int count) where T : Component
    {
        T[] items = new T[count];
        for (int i = 0; i < count; i++) items[i] = Add<T>(name + "_" + i, parent);
        return items;
    }

    // A UI object of the given size (views whose code measures their rects).
    public static RectTransform Size(Object obj, float width, float height)
    {
        RectTransform rt = (RectTransform)T(obj);
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    // A prefab: built as an asset, its still-null object fields filled with blanks.
    public static GameObject Prefab(string name, Action<GameObject> build)
    {
        return EngineHost.BuildAsset(() =>
        {
            GameObject go = Go(name);
            build(go);
            Fill(go);
            return go;
        });
    }

    public static GameObject Prefab<T>(string name, Action<T> build) where T : Component
    {
        return Prefab(name, go => build(go.AddComponent<T>()));
    }

    // The editor's wiring of every still-null object field under root; the project's leaf controls
    // (UIButton, UIToggle) are blanks too.
    public static void Fill(GameObject root)
    {
        ViewFill.Blanks(root, typeof(UIButton), typeof(UIToggle));
    }

    // Moves items (objects or components, nulls skipped) under parent.
    public static void Under(Object parent, params Object[] items)
    {
        foreach (Object item in items)
        {
            if (item != null) T(item).SetParent(T(parent), false);
        }
    }

    public static void Off(params Object[] items)
    {
        foreach (Object item in items)
        {
            if (item != null) T(item).gameObject.SetActive(false);
        }
    }

    // The clips an Animation holds in the editor (one second each); the first is its default clip.
    public static Animation Clips(Animation anim, params string[] names)
    {
        foreach (string clip in names) anim.AddClip(new AnimationClip(clip, 1f), clip);
        return anim;
    }

    public static AudioClip Sound(string name)
    {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    // A button the editor wired to a public method of a script.
    public static void Wire(UnityEventBase onClick, Object target, string method)
    {
        onClick.AddPersistentListener(target, method);
    }

    public static void Wire(UnityEventBase onClick, Object target, string method, object argument)
    {
        onClick.AddPersistentListener(target, method, argument);
    }
}
