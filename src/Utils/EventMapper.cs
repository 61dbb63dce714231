/*
 * Routes one event's payloads to handlers chosen by a key taken from each payload, so that
 * subscribers hear only the data whose key they registered.
 */
using System;
using System.Collections.Generic;

namespace Utils
{
    public class EventMapper<TData, TKey>
    {
        private readonly Func<TData, TKey> _keySelector;
        private readonly Dictionary<TKey, Action<TData>> _subscribers;

        public EventMapper(ref Action<TData> eventAction, Func<TData, TKey> keySelector)
        {
            _keySelector = keySelector;
            _subscribers = new Dictionary<TKey, Action<TData>>();
            // The handler is added to the variable passed by ref, so that exact field or local
            // must be the one raised later; a delegate copied from it before this call does not
            // include the handler.
            eventAction += CallBack;
        }

        public EventMapper(ref Action<TData> eventAction, Func<TData, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            _keySelector = keySelector;
            _subscribers = new Dictionary<TKey, Action<TData>>(comparer);
            eventAction += CallBack;
        }

        protected void CallBack(TData data)
        {
            Action<TData> subscriber;

            // Payloads whose key has no subscriber are dropped silently.
            if (!_subscribers.TryGetValue(_keySelector(data), out subscriber))
                return;

            subscriber(data);
        }

        public void Subscribe(TKey key, Action<TData> action)
        {
            if (!_subscribers.ContainsKey(key))
            {
                _subscribers.Add(key, a => { });
            }

            _subscribers[key] += action;
        }

        public void Unsubscribe(TKey key, Action<TData> action)
        {
            // The key must already be present, or the dictionary indexer throws
            // KeyNotFoundException.
            _subscribers[key] -= action;
        }
    }
}
