// Stand-in for UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): runtime listeners added by
// code, plus persistent listeners (a target object and a method name, optionally a fixed argument) that
// the start wires where the editor would have; persistent calls are copied by Instantiate, runtime ones not.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public object argument;

        // Calls the method on the target: with the fixed argument if one was given, otherwise with the
        // event's own argument where the method takes it, otherwise with none.
        internal void Invoke(object[] eventArgs)
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            object[] args = hasArgument ? new[] { argument } : eventArgs;
            MethodInfo m = Find(args);
            if (m == null && !hasArgument && args.Length > 0)
            {
                args = new object[0];
                m = Find(args);
            }
            if (m == null)
            {
                Debug.LogError("UnityEvent: no method " + methodName + " on " + target);
                return;
            }
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private MethodInfo Find(object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != methodName) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    bool fits = true;
                    for (int i = 0; i < ps.Length; i++)
                    {
                        Type p = ps[i].ParameterType;
                        if (args[i] == null ? p.IsValueType : !p.IsInstanceOfType(args[i])) fits = false;
                    }
                    if (fits) return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<PersistentCall> _persistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> _listeners;

        public void AddPersistentListener(Object target, string methodName)
        {
            // Unity has no runtime call for this, since the editor's UnityEventTools adds
            // persistent listeners from a delegate; here only the target and method name are kept,
            // and the method is looked up by reflection at each Invoke.
            Persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });
        }

        public int GetPersistentEventCount() { return Persistent.Count; }

        public void RemoveAllListeners() { Listeners.Clear(); }

        private List<PersistentCall> Persistent
        {
            get { return _persistentCalls ?? (_persistentCalls = new List<PersistentCall>()); }
        }

        private List<Delegate> Listeners
        {
            get { return _listeners ?? (_listeners = new List<Delegate>()); }
        }

        protected void AddDelegate(Delegate d) { if (d != null) Listeners.Add(d); }

        /// <summary>
        /// List.Remove drops only the first equal delegate, whereas Unity removes every runtime
        /// listener with that target and method.
        /// </summary>
        protected void RemoveDelegate(Delegate d) { Listeners.Remove(d); }

        // Invoke runs the persistent calls first, then the runtime listeners of this snapshot, so that a
        // listener may change the list.
        protected Delegate[] InvokePersistent(object[] args)
        {
            Delegate[] runtime = Listeners.ToArray();
            foreach (PersistentCall call in Persistent.ToArray()) call.Invoke(args);
            return runtime;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke()
        {
            foreach (Delegate d in InvokePersistent(new object[0])) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistent(new object[] { arg0 })) ((UnityAction<T0>)d)(arg0);
        }
    }
}
