/*
 * Wraps a future so that its completion is reported no sooner than a fixed number of seconds after
 * construction, while cancellation passes through at once.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utils
{
    public class DelayedFuture<T> : IFuture<T>
    {
        private readonly IFuture<T> _future;
        private bool _readyToComplete;

        public event Action<IFuture<T>> Completed = a => { };
        public event Action<IFuture<T>> Cancelled = a => { };

        public DelayedFuture(IFuture<T> future, int seconds, DefaultMonoBehaviour defaultMonoBehaviour)
        {
            _future = future;
            // Completion is held back until the delay has passed, and whichever of the two happens
            // last raises Completed. For example, with a 3 s delay, an inner future done at 1 s
            // fires at 3 s, and one done at 5 s fires at 5 s.
            _future.Completed += f => { if (_readyToComplete) Completed(this); };
            _future.Cancelled += f => Cancelled(this);
            defaultMonoBehaviour.StartCoroutine(StartFuture(seconds));
        }

        public bool IsCompleted { get { return _readyToComplete && _future.IsCompleted; } }
        public bool IsCancelled { get { return _future.IsCancelled; } }
        public T Result { get { return _future.Result; } }

        private IEnumerator StartFuture(int seconds)
        {
            yield return new WaitForSeconds(seconds);
            _readyToComplete = true;
            if (_future.IsCompleted) Completed(this);
        }
    }
}
