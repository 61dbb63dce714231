/*
 * A future that is already completed with the given result and is never cancelled. Its events are
 * never raised, so callers must read IsCompleted instead of waiting for them.
 */
using System;

namespace Utils
{
    public class InstantFuture<T> : IFuture<T>
    {
        public event Action<IFuture<T>> Completed = a => { };
        public event Action<IFuture<T>> Cancelled = a => { };

        public bool IsCompleted { get { return true; } }
        public bool IsCancelled { get { return false; } }
        public T Result { get; private set; }

        public InstantFuture(T result)
        {
            Result = result;
        }
    }
}
