/*
 * Stand-in for UnityEngine.Events: UnityAction and UnityEvent. A listener whose target is a
 * Unity object (or a static method) is what the Inspector would store, so Instantiate copies it,
 * pointed at the copy; other listeners are runtime ones and are not copied. An exception in a
 * listener is logged and the others still run.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        protected void Call(params object[] args)
        {
            foreach (var listener in listeners.ToArray())
            {
                try
                {
                    listener.DynamicInvoke(args);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }

        internal UnityEventBase CopyFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var listener in listeners)
            {
                if (listener.Target == null)
                {
                    copy.listeners.Add(listener);
                }
                else if (listener.Target is Object target)
                {
                    object newTarget = map.TryGetValue(target, out var mapped) ? mapped : target;
                    copy.listeners.Add(Delegate.CreateDelegate(listener.GetType(), newTarget, listener.Method));
                }
            }
            return copy;
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void Invoke()
        {
            Call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            Call(arg0);
        }
    }
}
