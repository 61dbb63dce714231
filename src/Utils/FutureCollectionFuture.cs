/*
 * Combines many futures into one that completes when every distinct input has completed and
 * cancels as soon as any input cancels. Each input's events lead either to TryComplete or to the
 * cancel path. Both paths detach from all inputs before raising their own event, so the inputs
 * cannot trigger it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    public partial class FutureCollectionFuture<T> : IFuture<IEnumerable<IFuture<T>>>
    {
        public event Action<IFuture<IEnumerable<IFuture<T>>>> Completed = obj => { };
        public event Action<IFuture<IEnumerable<IFuture<T>>>> Cancelled = obj => { };

        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }
        public IEnumerable<IFuture<T>> Result { get; private set; }

        private readonly HashSet<IFuture<T>> _futures;

        private void OnFutureCompleted(IFuture<T> obj)
        {
            TryComplete();
        }

        private void OnFutureCancelled(IFuture<T> obj)
        {
            Unsubscribe();
            DoCancel();
        }

        private void TryComplete()
        {
            // Every completion rescans the whole set. With three inputs, the first two completions
            // return here and only the third reaches DoComplete.
            if (_futures.Any(x => !x.IsCompleted))
                return;

            Unsubscribe();
            DoComplete();
        }

        private void DoComplete()
        {
            // Result is the deduplicated HashSet itself, so its order need not match the input
            // order.
            Result = _futures;
            IsCompleted = true;
            Completed(this);
        }

        private void DoCancel()
        {
            IsCancelled = true;
            Cancelled(this);
        }

        public FutureCollectionFuture(IEnumerable<IFuture<T>> futures)
        {
            // The HashSet drops repeated references, so a future passed twice is watched only
            // once.
            _futures = new HashSet<IFuture<T>>(futures);
            foreach (var future in _futures)
            {
                future.Completed += OnFutureCompleted;
                future.Cancelled += OnFutureCancelled;
            }

            // Futures that settled before this one was made raise nothing more, so their state is
            // checked now; an empty set completes at once.
            if (_futures.Any(x => x.IsCancelled))
            {
                Unsubscribe();
                DoCancel();
                return;
            }

            TryComplete();
        }

        private void Unsubscribe()
        {
            foreach (var future in _futures)
            {
                future.Completed -= OnFutureCompleted;
                future.Cancelled -= OnFutureCancelled;
            }
        }
    }
}
