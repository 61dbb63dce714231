/*
 * Extends ITask's Start with completion and cancellation flags, events that pass the task, and
 * Cancel.
 */
using System;

namespace Utils.Task
{
    public interface IAsyncTask : ITask
    {
        event Action<IAsyncTask> Completed;
        event Action<IAsyncTask> Cancelled;
        
        bool IsCompleted { get; }
        bool IsCancelled { get; }
        void Cancel();
    }
}
