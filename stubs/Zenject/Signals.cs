// Stand-in for Zenject's older signals (Signal<TDerived> with 0 to 2 parameters, DeclareSignalOld,
// SignalManager), written from the game's calls: listeners are added, removed and called in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public interface ISignal
    {
    }

    public abstract class SignalBase : ISignal
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        /// <summary>
        /// Adding the same delegate twice keeps both entries here, so one Fire calls it twice;
        /// Zenject's own signals assert that a listener is not added twice.
        /// </summary>
        protected void Add(Delegate listener) => _listeners.Add(listener);

        protected void Remove(Delegate listener)
        {
            var index = _listeners.IndexOf(listener);
            // A listener that was never added is silently ignored here; Zenject's own Unlisten
            // asserts that the removal succeeded.
            if (index >= 0) _listeners.RemoveAt(index);
        }

        protected IEnumerable<T> Listeners<T>() where T : Delegate => _listeners.ToList().Cast<T>();
    }

    public abstract class Signal<TDerived> : SignalBase where TDerived : Signal<TDerived>
    {
        public void Listen(Action listener) => Add(listener);
        public void Unlisten(Action listener) => Remove(listener);

        public void Fire()
        {
            foreach (var listener in Listeners<Action>()) listener();
        }

        public static TDerived operator +(Signal<TDerived> signal, Action listener)
        {
            signal.Listen(listener);
            return (TDerived)signal;
        }

        public static TDerived operator -(Signal<TDerived> signal, Action listener)
        {
            signal.Unlisten(listener);
            return (TDerived)signal;
        }
    }

    public abstract class Signal<TDerived, TParam1> : SignalBase where TDerived : Signal<TDerived, TParam1>
    {
        public void Listen(Action<TParam1> listener) => Add(listener);
        public void Unlisten(Action<TParam1> listener) => Remove(listener);

        public void Fire(TParam1 p1)
        {
            foreach (var listener in Listeners<Action<TParam1>>()) listener(p1);
        }

        public static TDerived operator +(Signal<TDerived, TParam1> signal, Action<TParam1> listener)
        {
            signal.Listen(listener);
            return (TDerived)signal;
        }

        public static TDerived operator -(Signal<TDerived, TParam1> signal, Action<TParam1> listener)
        {
            signal.Unlisten(listener);
            return (TDerived)signal;
        }
    }

    public abstract class Signal<TDerived, TParam1, TParam2> : SignalBase where TDerived : Signal<TDerived, TParam1, TParam2>
    {
        public void Listen(Action<TParam1, TParam2> listener) => Add(listener);
        public void Unlisten(Action<TParam1, TParam2> listener) => Remove(listener);

        public void Fire(TParam1 p1, TParam2 p2)
        {
            foreach (var listener in Listeners<Action<TParam1, TParam2>>()) listener(p1, p2);
        }

        public static TDerived operator +(Signal<TDerived, TParam1, TParam2> signal, Action<TParam1, TParam2> listener)
        {
            signal.Listen(listener);
            return (TDerived)signal;
        }

        public static TDerived operator -(Signal<TDerived, TParam1, TParam2> signal, Action<TParam1, TParam2> listener)
        {
            signal.Unlisten(listener);
            return (TDerived)signal;
        }
    }

    /// <summary>Bound by the game's installers, which call nothing on it.</summary>
    public class SignalManager
    {
    }

    public static class SignalExtensionsOld
    {
        /// <summary>Declares a signal: one shared instance in this container.</summary>
        public static BindingBuilder<T> DeclareSignalOld<T>(this DiContainer container) where T : ISignal =>
            container.Bind<T>().AsSingle();
    }
}
