/*
 * Holds a Result with completion and cancellation flags, and events that pass the future itself.
 */
using System;

namespace Utils
{
    public interface IFuture<T>
    {
        T Result { get; }

        event Action<IFuture<T>> Completed;
        event Action<IFuture<T>> Cancelled;
        
        bool IsCompleted { get; }
        bool IsCancelled { get; }
    }
}
