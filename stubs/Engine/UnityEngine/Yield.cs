// Stand-in for UnityEngine's yield instructions (Unity core module): YieldInstruction, Coroutine,
// CustomYieldInstruction, WaitForSeconds, WaitForSecondsRealtime, WaitWhile, WaitUntil,
// WaitForEndOfFrame and AsyncOperation, as EngineHost's coroutine runner reads them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class YieldInstruction
{
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour _owner;
    internal IEnumerator _root;
    internal string _methodName;
    internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
    internal object _waitOn;
    internal double _resumeAt;
    internal int _waitFrame;
    internal bool _done;

    internal Coroutine() { }
}

// A coroutine yielding one of these waits while keepWaiting is true (checked once a frame).
// It derives from YieldInstruction here as well, so that a stand-in can return one where Unity
// declares a YieldInstruction (a tween's WaitForCompletion).
public abstract class CustomYieldInstruction : YieldInstruction, IEnumerator
{
    public abstract bool keepWaiting { get; }

    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}

// Waits for the given seconds of scaled time.
public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float _seconds;

    public WaitForSeconds(float seconds) => _seconds = seconds;
}

// Waits for the given seconds of unscaled time, from its first check.
public class WaitForSecondsRealtime : CustomYieldInstruction
{
    private readonly float _time;
    private double _until = -1;

    public WaitForSecondsRealtime(float time) => _time = time;

    public override bool keepWaiting
    {
        get
        {
            if (_until < 0) _until = Time._realtime + _time;
            if (Time._realtime < _until - 1e-7) return true;
            _until = -1;
            return false;
        }
    }
}

public sealed class WaitWhile : CustomYieldInstruction
{
    private readonly Func<bool> _predicate;

    public WaitWhile(Func<bool> predicate) => _predicate = predicate;

    public override bool keepWaiting => _predicate();
}

public sealed class WaitUntil : CustomYieldInstruction
{
    private readonly Func<bool> _predicate;

    public WaitUntil(Func<bool> predicate) => _predicate = predicate;

    public override bool keepWaiting => !_predicate();
}

// Resumes after LateUpdate of the same frame.
public sealed class WaitForEndOfFrame : YieldInstruction
{
}

// Something that finishes later; a coroutine yielding it waits until isDone. Stand-ins derive
// from it and either override isDone or call SetDone.
public class AsyncOperation : YieldInstruction
{
    private bool _isDone;

    public virtual bool isDone => _isDone;
    public virtual float progress => isDone ? 1f : 0f;

    protected internal void SetDone() => _isDone = true;
}
