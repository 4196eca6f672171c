// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Shared listener list. Runtime listeners are not serialized, so Instantiate does not copy them.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> _listeners;

        private List<Delegate> Listeners
        {
            get { return _listeners ?? (_listeners = new List<Delegate>()); }
        }

        protected void Add(Delegate listener)
        {
            if (listener != null) Listeners.Add(listener);
        }

        /// <summary>Removes the first matching listener, as Unity does.</summary>
        protected void Remove(Delegate listener)
        {
            int i = Listeners.IndexOf(listener);
            if (i >= 0) _listeners.RemoveAt(i);
        }

        /// <summary>A snapshot, so listeners may add or remove listeners while being invoked.</summary>
        protected Delegate[] Snapshot()
        {
            return Listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
