/*
 * Wraps a batch future for one asset and exposes only the value of the first pair in its result.
 * The constructor copies the source's current state. Unless the source is already cancelled, it
 * also subscribes to the source's events, so later completion or cancellation is mirrored and
 * raised again on this future.
 */
using System;
using System.Linq;

namespace Services.Resource
{
    public partial class SingleAssetFuture<T> : Utils.IFuture<T>
    {
        public bool IsCompleted { get; private set; }

        public bool IsCancelled { get; private set; }

        public T Result { get; private set; }

        public SingleAssetFuture(Utils.IFuture<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, T>>> future)
        {
            if (future.IsCancelled)
            {
                IsCancelled = true;
                return;
            }

            if (future.IsCompleted)
            {
                // An empty batch result makes First throw here and in the completion handler.
                Result = future.Result.First().Value;
                IsCompleted = true;
            }

            future.Completed += OnFutureCompleted;
            future.Cancelled += OnFutureCancelled;
        }

        /// <summary>
        /// Starting with an empty delegate lets the handlers raise the event without a null check.
        /// </summary>
        public event Action<Utils.IFuture<T>> Completed = delegate { };

        public event Action<Utils.IFuture<T>> Cancelled = delegate { };

        private void OnFutureCompleted(Utils.IFuture<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, T>>> future)
        {
            // Unsubscribes from both source events so the source is followed only once.
            future.Completed -= OnFutureCompleted;
            future.Cancelled -= OnFutureCancelled;
            Result = future.Result.First().Value;
            IsCompleted = true;
            Completed(this);
        }

        private void OnFutureCancelled(Utils.IFuture<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, T>>> future)
        {
            future.Completed -= OnFutureCompleted;
            future.Cancelled -= OnFutureCancelled;
            IsCancelled = true;
            Cancelled(this);
        }
    }
}
