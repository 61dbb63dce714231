/*
 * Future that loads "patterns.json" from a named bundle through the resources service. It yields
 * the bundle name paired with the orientation definitions deserialized from that file. If the
 * inner load is already complete at construction, it completes at once. Otherwise it subscribes to
 * the inner future, unsubscribes when either completion or cancellation arrives, and then
 * completes or cancels itself.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Utils;

namespace Skinning
{
    public class SkinPartOrientationsFuture : IFuture<KeyValuePair<string, List<Services.Network.Responses.OrientationDefinition>>>
    {
        private readonly IFuture<TextAsset> _future;
        private readonly string _bundleName;

        public SkinPartOrientationsFuture(Services.Resource.ResourcesService resourcesService, string bundleName)
        {
            _bundleName = bundleName;
            _future = resourcesService.Load<TextAsset>(_bundleName, "patterns.json");

            // When the inner load is already done, Completed fires inside the constructor before
            // anyone can subscribe, so callers should check IsCompleted after creating this.
            if (_future.IsCompleted)
                DoComplete();
            else
                Subscribe();
        }

        public KeyValuePair<string, List<Services.Network.Responses.OrientationDefinition>> Result { get; private set; }

        /// <summary>
        /// Starting the events with empty delegates lets DoComplete and DoCancel raise them without
        /// a null check.
        /// </summary>
        public event Action<IFuture<KeyValuePair<string, List<Services.Network.Responses.OrientationDefinition>>>> Completed = delegate { };
        public event Action<IFuture<KeyValuePair<string, List<Services.Network.Responses.OrientationDefinition>>>> Cancelled = delegate { };

        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }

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

        private void OnFutureCompleted(IFuture<TextAsset> obj)
        {
            // Handlers are detached first so this future reacts to the inner one only once.
            Unsubscribe();
            DoComplete();
        }

        private void OnFutureCancelled(IFuture<TextAsset> obj)
        {
            Unsubscribe();
            DoCancel();
        }

        private void DoComplete()
        {
            // Deserialization happens only at completion. Malformed JSON throws here, before
            // IsCompleted is set and before Completed is raised.
            Result = new KeyValuePair<string, List<Services.Network.Responses.OrientationDefinition>>(_bundleName, JsonConvert.DeserializeObject<List<Services.Network.Responses.OrientationDefinition>>(_future.Result.text));
            // The flag and Result are set before raising Completed so that handlers observe a
            // finished future.
            IsCompleted = true;
            Completed(this);
        }

        private void DoCancel()
        {
            // Cancellation leaves Result at its default pair with a null key and null list.
            IsCancelled = true;
            Cancelled(this);
        }
    }
}
