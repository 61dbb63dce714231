// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with real listeners, added, removed
// and invoked in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    /// <summary>
    /// Only listeners added in code are kept and invoked. Unity also serializes and invokes
    /// persistent listeners set in the Inspector.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

        internal void Add(Delegate listener) => Listeners.Add(listener);
        internal void Remove(Delegate listener) => Listeners.Remove(listener);
        internal Delegate[] Current => Listeners.ToArray();

        private List<Delegate> Listeners => _listeners ?? (_listeners = new List<Delegate>());

        public void RemoveAllListeners() => Listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (var listener in Current.Cast<UnityAction>()) listener();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in Current.Cast<UnityAction<T0>>()) listener(arg0);
        }
    }
}
