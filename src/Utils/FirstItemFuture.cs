/*
 * Adapts a future of a sequence into a future of that sequence's first element. It copies the
 * source's completed or cancelled state at construction and follows its later events.
 */
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    internal class FirstItemFuture<T> : IFuture<T>
    {
        public event System.Action<IFuture<T>> Completed = a => { };
        public event System.Action<IFuture<T>> Cancelled = a => { };

        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }
        public T Result { get; private set; }

        public FirstItemFuture(IFuture<IEnumerable<T>> future)
        {
            if (future.IsCancelled)
            {
                IsCancelled = true;
                return;
            }

            if (future.IsCompleted)
            {
                // First throws on an empty sequence, so the source result must hold at least one
                // item.
                Result = future.Result.First();
                IsCompleted = true;
            }

            future.Completed += OnFutureCompleted;
            future.Cancelled += OnFutureCancelled;
        }

        private void OnFutureCompleted(IFuture<IEnumerable<T>> future)
        {
            // The handlers detach before raising, so a later event from the source cannot update
            // this future again.
            future.Completed -= OnFutureCompleted;
            future.Cancelled -= OnFutureCancelled;

            Result = future.Result.First();
            IsCompleted = true;
            Completed(this);
        }

        private void OnFutureCancelled(IFuture<IEnumerable<T>> future)
        {
            future.Completed -= OnFutureCompleted;
            future.Cancelled -= OnFutureCancelled;

            IsCancelled = true;
            Cancelled(this);
        }
    }
}
