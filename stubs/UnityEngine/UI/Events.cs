// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and the inspector's calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        List<Delegate> m_Calls = new List<Delegate>();
        // The calls set in a scene or prefab file (the inspector's list): a public method by name on an object.
        List<KeyValuePair<Object, string>> m_PersistentCalls = new List<KeyValuePair<Object, string>>();

        internal void AddPersistentCall(Object target, string method)
        {
            m_PersistentCalls.Add(new KeyValuePair<Object, string>(target, method));
        }

        /// The clone's calls go to the cloned objects.
        internal void RemapTargets(Func<Object, Object> map)
        {
            m_PersistentCalls = m_PersistentCalls.ConvertAll(c => new KeyValuePair<Object, string>(map(c.Key), c.Value));
        }

        // As in Unity, the inspector's calls run before the listeners added in code.
        protected void InvokePersistent(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.Key == null)
                    continue;
                MethodInfo method = null;
                foreach (var m in call.Key.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                    if (m.Name == call.Value && m.GetParameters().Length <= args.Length && (method == null || m.GetParameters().Length > method.GetParameters().Length))
                        method = m;
                if (method == null)
                {
                    Debug.LogError("no method " + call.Value + " on " + call.Key.GetType().Name);
                    continue;
                }
                object[] pass = new object[method.GetParameters().Length];
                Array.Copy(args, pass, pass.Length);
                try { method.Invoke(call.Key, pass); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
                m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            m_Calls.RemoveAll(c => c.Equals(call));
        }

        // A copy of the list, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Calls()
        {
            return m_Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        // Instantiate gives the clone its own event; listeners added at run time are not copied.
        public UnityEventBase CloneForInstantiate()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.m_Calls = new List<Delegate>();
            copy.m_PersistentCalls = new List<KeyValuePair<Object, string>>(m_PersistentCalls);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in Calls())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in Calls())
                call(arg0);
        }
    }
}
