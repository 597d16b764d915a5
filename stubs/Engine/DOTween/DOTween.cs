// Stand-in for DOTween (DG.Tweening): the tween core the scripts use. A tween moves one value of its
// target from the value it reads when it starts (its first frame) to the end value over virtual time,
// with DOTween's default ease (out-quad); tweens tick on UnityEngine.EngineHost.Frame by Time.deltaTime,
// in creation order. At the end the end value is set, the tween stops counting as tweening and then
// OnComplete fires. A tween whose target Object was destroyed is killed silently (no OnComplete).
// EngineHost.Reset kills every tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal object _target;
        internal float _duration;
        internal float _elapsed;
        internal bool _started;
        internal bool _active = true;
        internal TweenCallback _onComplete;
        private readonly Func<Action<float>> _startup;
        private Action<float> _apply;

        internal Tween(object target, float duration, Func<Action<float>> startup)
        {
            _target = target;
            _duration = duration;
            _startup = startup;
        }

        internal bool TargetDestroyed
        {
            get { UnityEngine.Object o = _target as UnityEngine.Object; return (object)o != null && o == null; }
        }

        internal void Apply(float fraction)
        {
            if (!_started)
            {
                _started = true;
                _apply = _startup();
            }
            float k = 1f - (1f - fraction) * (1f - fraction);
            _apply(k);
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration, startup) { }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static bool _hooked;

        static DOTween()
        {
            // EngineHost.Reset drops every Frame handler: forget the tweens and hook again when needed.
            EngineHost.Resetting += () =>
            {
                foreach (Tween t in _tweens) t._active = false;
                _tweens.Clear();
                _hooked = false;
            };
        }

        internal static Tweener To(object target, float duration, Func<Action<float>> startup)
        {
            Tweener t = new Tweener(target, duration, startup);
            _tweens.Add(t);
            if (!_hooked)
            {
                _hooked = true;
                EngineHost.Frame += Tick;
            }
            return t;
        }

        private static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t._active) continue;
                if (t.TargetDestroyed)
                {
                    Kill(t);
                    continue;
                }
                t._elapsed += dt;
                if (t._elapsed >= t._duration - 1e-5f) Finish(t);
                else t.Apply(t._elapsed / t._duration);
            }
        }

        internal static void Kill(Tween t)
        {
            t._active = false;
            _tweens.Remove(t);
        }

        internal static void Finish(Tween t)
        {
            t.Apply(1f);
            Kill(t);
            if (t._onComplete == null) return;
            try
            {
                t._onComplete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in _tweens)
            {
                if (t._active && ReferenceEquals(t._target, targetOrId)) return true;
            }
            return false;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t._active || !ReferenceEquals(t._target, targetOrId)) continue;
                if (t.TargetDestroyed)
                {
                    Kill(t);
                    continue;
                }
                Finish(t);
                count++;
            }
            return count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenWait(t);
        }

        private sealed class TweenWait : CustomYieldInstruction
        {
            private readonly Tween _tween;
            public TweenWait(Tween tween) { _tween = tween; }
            public override bool keepWaiting { get { return _tween._active; } }
        }
    }
}
