// Stand-in for Unity's UnityEngine.Events: UnityEvent with runtime listeners and listeners set by scene or prefab files.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A listener set by a file, as the Inspector would: target object, method name and an optional constant argument.
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string method;
            public object argument;
            public bool hasArgument;
        }

        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Runtime = new List<Delegate>();

        internal void AddPersistent(Object target, string method, object argument, bool hasArgument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument, hasArgument = hasArgument });
        }

        protected void InvokeAll(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                // As the Inspector offers them: public methods, with the constant argument, with none, or with the event's own.
                var m = call.hasArgument ? FindMethod(call.target.GetType(), call.method, 1)
                    : FindMethod(call.target.GetType(), call.method, 0) ?? FindMethod(call.target.GetType(), call.method, args.Length);
                if (m == null) { Debug.LogError("No method " + call.method + " on " + call.target); continue; }
                var ps = m.GetParameters();
                object[] a = ps.Length == 0 ? null
                    : call.hasArgument ? new[] { Engine.Convert(call.argument, ps[0].ParameterType) }
                    : args;
                Run(() => m.Invoke(call.target, a));
            }
            foreach (var d in m_Runtime.ToArray()) Run(() => d.DynamicInvoke(args));
        }

        static void Run(Func<object> f)
        {
            try { f(); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static MethodInfo FindMethod(Type t, string name, int count)
        {
            for (; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == count) return m;
            return null;
        }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Runtime.Add(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Runtime.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_Runtime.Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { m_Runtime.Add(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(new object[] { arg0, arg1, arg2 }); }
    }
}
