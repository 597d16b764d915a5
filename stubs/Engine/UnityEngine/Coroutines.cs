// Part of the UnityEngine stand-in's player loop (no Unity counterpart): runs coroutines and Invoke
// calls, and finds Unity messages (Awake, Update, ...) by name on any access level, like Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

internal static class Coroutines
{
    private static readonly List<Coroutine> _running = new List<Coroutine>();

    internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
    {
        if (!owner._gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
            return null;
        }
        Coroutine co = new Coroutine { _owner = owner, _root = routine, _methodName = methodName };
        co._stack.Push(routine);
        _running.Add(co);
        Step(co);
        return co;
    }

    // Runs the coroutine until it waits or ends; an exception is logged and ends it.
    private static void Step(Coroutine co)
    {
        while (!co._done)
        {
            IEnumerator top = co._stack.Peek();
            bool moved;
            try
            {
                moved = top.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(co);
                return;
            }
            if (co._done) return;
            if (moved)
            {
                if (Wait(co, top.Current)) return;
            }
            else
            {
                co._stack.Pop();
                if (co._stack.Count > 0) continue;
                Finish(co);
                // Whoever yielded this coroutine goes on at once.
                foreach (Coroutine waiter in _running.ToArray())
                {
                    if (ReferenceEquals(waiter._waitOn, co) && !waiter._done) Resume(waiter);
                }
            }
        }
    }

    // Returns true when the coroutine must wait, false when it goes on at once.
    private static bool Wait(Coroutine co, object y)
    {
        co._waitOn = y;
        co._waitFrame = Time.frameCount;
        switch (y)
        {
            case WaitForSeconds w:
                co._resumeAt = Time._time + w._seconds;
                return true;
            case Coroutine other:
                return !other._done;
            case AsyncOperation op:
                return !op.isDone;
            case IEnumerator nested:
                // Nested routines and custom yield instructions run on this coroutine's stack.
                co._waitOn = null;
                co._stack.Push(nested);
                return false;
            default:
                return true;
        }
    }

    // Whether a waiting coroutine may go on in this frame's coroutine phase.
    private static bool Ready(Coroutine co)
    {
        if (co._waitFrame >= Time.frameCount) return false;
        switch (co._waitOn)
        {
            case WaitForSeconds _: return Time._time >= co._resumeAt - 1e-7;
            case WaitForEndOfFrame _: return false;
            case Coroutine other: return other._done;
            case AsyncOperation op: return op.isDone;
            default: return true;
        }
    }

    private static void Resume(Coroutine co)
    {
        MonoBehaviour o = co._owner;
        if (o._destroyed || !o._gameObject.activeInHierarchy) Finish(co);
        else Step(co);
    }

    internal static void RunFrame()
    {
        foreach (Coroutine co in _running.ToArray())
        {
            if (!co._done && Ready(co)) Resume(co);
        }
    }

    internal static void RunEndOfFrame()
    {
        foreach (Coroutine co in _running.ToArray())
        {
            if (!co._done && co._waitOn is WaitForEndOfFrame) Resume(co);
        }
    }

    private static void Finish(Coroutine co)
    {
        co._done = true;
        co._stack.Clear();
        _running.Remove(co);
    }

    internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
    {
        foreach (Coroutine co in _running.ToArray())
        {
            if (ReferenceEquals(co._owner, owner) && which(co)) Finish(co);
        }
    }

    internal static void Clear() => _running.Clear();
}

internal static class Invokes
{
    private static readonly List<(MonoBehaviour owner, string method, double at, int frame)> _calls = new List<(MonoBehaviour, string, double, int)>();

    internal static void Add(MonoBehaviour owner, string method, float delay) => _calls.Add((owner, method, Time._time + delay, Time.frameCount));

    internal static void Cancel(MonoBehaviour owner) => _calls.RemoveAll(c => ReferenceEquals(c.owner, owner));

    internal static void Run()
    {
        foreach (var call in _calls.ToArray())
        {
            if (call.frame >= Time.frameCount || Time._time < call.at - 1e-7) continue;
            _calls.Remove(call);
            if (!call.owner._destroyed) Messages.Call(call.owner, call.method);
        }
    }

    internal static void Clear() => _calls.Clear();
}

internal static class Messages
{
    private static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();

    // A parameterless method of that name declared by the type or a base type, any access level.
    internal static MethodInfo Find(Type type, string name)
    {
        if (_cache.TryGetValue((type, name), out MethodInfo found)) return found;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && found == null; t = t.BaseType)
        {
            found = Array.Find(t.GetMethods(flags), m => m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition);
        }
        return _cache[(type, name)] = found;
    }

    // Calls the message if the component has it; an IEnumerator result (IEnumerator Start) runs as
    // a coroutine; an exception is logged and swallowed, as Unity does.
    internal static void Call(Component target, string name)
    {
        MethodInfo m = Find(target.GetType(), name);
        if (m == null) return;
        try
        {
            if (m.Invoke(target, null) is IEnumerator routine && target is MonoBehaviour mb) Coroutines.Start(mb, routine, name);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);
        }
    }
}
