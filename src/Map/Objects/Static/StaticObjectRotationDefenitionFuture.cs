/*
 * Asynchronously resolves the rotation definition for one pattern. It loads patterns.json from a
 * bundle through ResourcesService, parses it as an array of StaticobjectRotationsDefinition, and
 * picks the requested rotation, falling back to the regular one. Result pairs that definition with
 * a flag that is true when the fallback was used. If the load has already finished, completion
 * runs inside the constructor, before any caller has attached to Completed. Otherwise it waits for
 * the source future's events. Cancellation of the load is passed on as cancellation of this
 * future.
 */
using System;
using System.Linq;
using Map.Objects.Static.Definitions;
using Newtonsoft.Json;
using Services.Resource;
using Utils;
using UnityEngine;
using ModestTree.Util;

namespace Map.Objects.Static
{
    public class StaticObjectRotationDefenitionFuture : IFuture<ValuePair<StaticObjectRotationDefinition, bool>>
    {
        /// <summary>
        /// Starting with empty delegates lets DoComplete and DoCancel raise the events without null
        /// checks.
        /// </summary>
        public event Action<IFuture<ValuePair<StaticObjectRotationDefinition, bool>>> Completed = delegate { };
        public event Action<IFuture<ValuePair<StaticObjectRotationDefinition, bool>>> Cancelled = delegate { };
        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }

        public ValuePair<StaticObjectRotationDefinition, bool> Result { get; private set; }

        private readonly IFuture<TextAsset> _future;
        private readonly string _pattern;
        private readonly StaticObjectRotation _rotation;


        public StaticObjectRotationDefenitionFuture(ResourcesService resources, string bundleName, StaticObjectRotation rotation, string pattern)
        {
            _rotation = rotation;
            _pattern = pattern;
            _future = resources.Load<TextAsset>(bundleName, "patterns.json");
            // When the asset is already loaded, Completed fires before the constructor returns, so
            // callers also need to check IsCompleted afterwards.
            if (_future.IsCompleted)
            {
                DoComplete();
            }
            else
            {
                Subscribe();
            }
        }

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
            // Handlers are detached first so each source event is handled at most once.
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
            var patternsDefinitions = JsonConvert.DeserializeObject<StaticobjectRotationsDefinition[]>(_future.Result.text);
            // Several entries may share the pattern id, and all of them are searched in file
            // order.
            var data = patternsDefinitions.Where(x => x.pattern_id == _pattern).ToList();
            StaticObjectRotationDefinition rotationDefinition;
            bool noData;
            // Example: requesting "corner" when no matching entry defines it takes the else
            // branch, so the regular definition is returned with the flag set to true.
            if (data.Any(x => x.GetRotationDefinition(_rotation.Name) != null))
            {
                rotationDefinition = data.Select(x => x.GetRotationDefinition(_rotation.Name)).First(x => x != null);
                noData = false;
            }
            else
            {
                // First throws InvalidOperationException when no entry has this pattern id; if
                // entries exist but the first lacks "regular", the result is null with the flag
                // true.
                rotationDefinition = data.Select(x => x.GetRotationDefinition(StaticObjectRotation.Regular.Name)).First();
                noData = true;
            }

            Result = new ValuePair<StaticObjectRotationDefinition, bool>(rotationDefinition, noData);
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
