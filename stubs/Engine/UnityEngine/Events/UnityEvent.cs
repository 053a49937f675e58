// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, lists of listeners that Invoke calls in order; the ones the scene builder wires are kept, with their targets mapped, by Instantiate.
// UnityEditor.Events.UnityEventTools: a wired call with an argument or none, as the inspector sets it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A listener wired while the scene is being built, standing for a call the scene asset
        // held: an object's method (Instantiate maps the object to its copy), or else the
        // listener itself, shared by copies.
        [Serializable]
        private sealed class PersistentCall
        {
            public Object target;
            public MethodInfo method;
            public Type delegateType;
            public SharedCall shared;
            // The argument the call is made with, for a method taking one.
            public bool hasArgument;
            public object argument;
            [NonSerialized] public Delegate cached;

            public Delegate Call
            {
                get
                {
                    if (shared != null) return shared.call;
                    if (cached == null)
                    {
                        cached = Delegate.CreateDelegate(delegateType, target, method);
                        if (hasArgument)
                            cached = (Delegate)BindMethod.MakeGenericMethod(delegateType.GetGenericArguments()[0]).Invoke(null, new[] { cached, argument });
                    }
                    return cached;
                }
            }

            static readonly MethodInfo BindMethod = typeof(PersistentCall).GetMethod(nameof(Bind), BindingFlags.Static | BindingFlags.NonPublic);

            static UnityAction Bind<T>(UnityAction<T> call, T argument) => () => call(argument);
        }

        private sealed class SharedCall
        {
            public Delegate call;
        }

        private List<PersistentCall> m_Persistent;
        [NonSerialized] private List<Delegate> m_Runtime;

        protected void AddCall(Delegate call)
        {
            if (call == null) return;
            if (Lifecycle.Deferred)
            {
                var p = new PersistentCall();
                if (call.Target is Object o && !call.Method.IsStatic && call.GetInvocationList().Length == 1)
                {
                    p.target = o;
                    p.method = call.Method;
                    p.delegateType = call.GetType();
                    p.cached = call;
                }
                else
                {
                    p.shared = new SharedCall { call = call };
                }
                if (m_Persistent == null) m_Persistent = new List<PersistentCall>();
                m_Persistent.Add(p);
                return;
            }
            if (m_Runtime == null) m_Runtime = new List<Delegate>();
            m_Runtime.Add(call);
        }

        // A wired call of an object's method with the argument given, on an event without
        // arguments of its own.
        internal void AddPersistentCall<T>(UnityAction<T> call, T argument)
        {
            if (m_Persistent == null) m_Persistent = new List<PersistentCall>();
            m_Persistent.Add(new PersistentCall { target = (Object)call.Target, method = call.Method, delegateType = call.GetType(), hasArgument = true, argument = argument });
        }

        // A wired call of an object's method without arguments, on an event with or without an
        // argument of its own.
        internal void AddPersistentCall(UnityAction call)
        {
            if (m_Persistent == null) m_Persistent = new List<PersistentCall>();
            m_Persistent.Add(new PersistentCall { target = (Object)call.Target, method = call.Method, delegateType = call.GetType() });
        }

        // Removes what code added; the wired calls stay, as in Unity.
        protected void RemoveCall(Delegate call)
        {
            if (call != null && m_Runtime != null) m_Runtime.RemoveAll(d => d.Equals(call));
        }

        public void RemoveAllListeners()
        {
            if (m_Runtime != null) m_Runtime.Clear();
        }

        // The listeners one Invoke calls, as they are when it starts; a listener whose target
        // object has been destroyed is not called.
        protected List<Delegate> Calls()
        {
            var calls = new List<Delegate>();
            if (m_Persistent != null)
                foreach (var p in m_Persistent)
                    if (p.shared != null || p.target != null) calls.Add(p.Call);
            if (m_Runtime != null)
                foreach (var d in m_Runtime)
                    if (!(d.Target is Object o) || o != null) calls.Add(d);
            return calls;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (var call in Calls()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            // A wired call with its own argument ignores the event's.
            foreach (var call in Calls())
                if (call is UnityAction fixedCall) fixedCall();
                else ((UnityAction<T0>)call)(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    public static class UnityEventTools
    {
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) =>
            unityEvent.AddPersistentCall(call, argument);

        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) =>
            unityEvent.AddPersistentCall(call);

        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object =>
            unityEvent.AddPersistentCall(call, argument);
    }
}
