/*
 * Builds a RenderData once a collection future of sprite futures finishes. If the collection is
 * already cancelled or completed at construction, that outcome is applied at once. Otherwise the
 * instance subscribes to the collection and unsubscribes in whichever handler fires first. On
 * completion the sprite map is handed to the factory as a name-to-sprite dictionary, while
 * cancellation is passed on with no result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Utils;

namespace Map.Objects.Static
{
    public class WaitForSptiresAndRenderDataFuture : IFuture<RenderData>
    {
        private readonly FutureCollectionFuture<UnityEngine.Sprite> _future;
        private readonly Dictionary<string, IFuture<UnityEngine.Sprite>> _map;
        private readonly RenderDataFactory _factory;

        public WaitForSptiresAndRenderDataFuture(FutureCollectionFuture<UnityEngine.Sprite> future,
            Dictionary<string, IFuture<UnityEngine.Sprite>> map, RenderDataFactory factory)
        {
            _future = future;
            _map = map;
            _factory = factory;

            // Cancellation is checked before completion, so a collection reporting both counts as
            // cancelled. In either early case the event fires inside the constructor, before
            // anyone can subscribe, so callers must read IsCompleted or IsCancelled afterwards.
            if (_future.IsCancelled)
            {
                DoCancel();
                return;
            }

            if (_future.IsCompleted)
            {
                DoComplete();
                return;
            }

            Subscribe();
        }

        /// <summary>
        /// Empty default handlers let DoComplete and DoCancel raise the events with no null check.
        /// </summary>
        public event Action<IFuture<RenderData>> Completed = (a) => { };
        public event Action<IFuture<RenderData>> Cancelled = (a) => { };
        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }
        public RenderData Result { get; private set; }

        private void Subscribe()
        {
            _future.Completed += OnFutureCompleted;
            _future.Cancelled += OnFutureCancelled;
        }

        private void Unsubscribe()
        {
            _future.Completed -= OnFutureCompleted;
            _future.Cancelled -= OnFutureCancelled;
        }

        private void OnFutureCompleted(IFuture<IEnumerable<IFuture<UnityEngine.Sprite>>> obj)
        {
            Unsubscribe();
            DoComplete();
        }

        private void OnFutureCancelled(IFuture<IEnumerable<IFuture<UnityEngine.Sprite>>> obj)
        {
            Unsubscribe();
            DoCancel();
        }

        private void DoComplete()
        {
            // Each map key keeps its name and gets the Result its sprite future holds right now;
            // Result is set before IsCompleted and the event so handlers can read it.
            Result =  _factory.Create(_map.ToDictionary(pair => pair.Key, pair => pair.Value.Result));
            IsCompleted = true;
            Completed(this);
        }

        private void DoCancel()
        {
            IsCancelled = true;
            Cancelled(this);
        }
    }
}
