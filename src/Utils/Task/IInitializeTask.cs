/*
 * A startable task that reports through Completed or Failed events and exposes a TError error
 * value.
 */
using System;

namespace Utils.Task
{
    public interface IInitializeTask<TError>
    {
        void Start();

        event Action<IInitializeTask<TError>> Completed;
        event Action<IInitializeTask<TError>> Failed;

        TError ErrorInfo { get; }
    }
}
