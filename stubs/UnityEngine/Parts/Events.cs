// Stand-in of the Unity engine (4.6): UnityEngine.Events (UnityAction delegates, UnityEvent listener lists, the persistent
// listeners a scene or prefab file holds).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>A listener of a scene or prefab file: the target object and the method's name.</summary>
    [Serializable]
    internal class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    /// <summary>The persistent listeners (serialised: Instantiate copies them, pointed at the clone's objects), then the
    /// listeners added from code (not serialised), each called in the order they were added.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        /// <summary>The host's scene and prefab files: a method taking the event's arguments, or none (as the Inspector
        /// allows); false when the target has no such method. A link the event holds already is kept once (a prefab asset
        /// is read in once, whichever scenes point at it).</summary>
        internal bool AddPersistentListener(Object target, string methodName)
        {
            if (Method(target, methodName) == null)
            {
                return false;
            }
            if (m_PersistentCalls.Exists(c => ReferenceEquals(c.m_Target, target) && c.m_MethodName == methodName))
            {
                return true;
            }
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
            return true;
        }

        private MethodInfo Method(Object target, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            Type[] args = Type.EmptyTypes;
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.BaseType == typeof(UnityEventBase))
                {
                    args = t.GetGenericArguments();
                }
            }
            return target.GetType().GetMethod(name, flags, null, args, null) ?? target.GetType().GetMethod(name, flags, null, Type.EmptyTypes, null);
        }

        // A destroyed target is skipped, as Unity does.
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (Object.IsNullOrDestroyed(call.m_Target))
                {
                    continue;
                }
                MethodInfo m = Method(call.m_Target, call.m_MethodName);
                m.Invoke(call.m_Target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
            }
        }

        protected void AddDelegate(Delegate d)
        {
            if (d != null)
            {
                m_Listeners.Add(d);
            }
        }

        // Removes every registration of that listener (same target and method), as Unity does.
        protected void RemoveDelegate(Delegate d)
        {
            if (d != null)
            {
                m_Listeners.RemoveAll(x => x.Equals(d));
            }
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        /// <summary>Number of Inspector-wired listeners (RemoveAllListeners keeps them).</summary>
        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        // Listeners added or removed while invoking take effect from the next Invoke, like Unity.
        protected Delegate[] Snapshot()
        {
            return m_Listeners.ToArray();
        }

        public override string ToString()
        {
            return base.ToString() + " " + GetType().FullName;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            Delegate[] listeners = Snapshot();
            InvokePersistent();
            foreach (Delegate d in listeners)
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            Delegate[] listeners = Snapshot();
            InvokePersistent(arg0);
            foreach (Delegate d in listeners)
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            Delegate[] listeners = Snapshot();
            InvokePersistent(arg0, arg1);
            foreach (Delegate d in listeners)
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            Delegate[] listeners = Snapshot();
            InvokePersistent(arg0, arg1, arg2);
            foreach (Delegate d in listeners)
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            Delegate[] listeners = Snapshot();
            InvokePersistent(arg0, arg1, arg2, arg3);
            foreach (Delegate d in listeners)
            {
                ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
            }
        }
    }
}
