/*
 * Loads orientation definitions for a set of body parts and, once all have arrived, turns them
 * into a pair of build parameter sets through two caller-supplied generators. Each lookup part
 * starts one SkinPartOrientationsFuture from its composite bundle name. These futures are wrapped
 * in a FutureCollectionFuture, and this future mirrors that collection's completion or
 * cancellation. The collected pairs become one dictionary keyed by name, and both generators
 * receive that same dictionary, the NW one first and the SW one second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Network.Responses;
using Services.Resource;
using Services.Skinning;
using Skinning;
using Skinning.BodyParts;
using Utils;

namespace Services.Skinning
{
    public class SkinBuildParamsSetFuture : IFuture<SkinBuildParamsSet>
    {
        /// <summary>
        /// Both events start with an empty handler, so raising them never meets a null delegate
        /// even when nobody has subscribed.
        /// </summary>
        public event Action<IFuture<SkinBuildParamsSet>> Completed = x => { };
        public event Action<IFuture<SkinBuildParamsSet>> Cancelled = x => { };
        public SkinBuildParamsSet Result { get; private set; }

        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }
        
        private readonly FutureCollectionFuture<KeyValuePair<string, List<OrientationDefinition>>> _futureCollectionFuture;
        private readonly Func<Dictionary<string, List<OrientationDefinition>>, CharacterDisplayDataFuture.SkinBuildParams> _nWgenerator;
        private readonly Func<Dictionary<string, List<OrientationDefinition>>, CharacterDisplayDataFuture.SkinBuildParams> _sWgenerator;
        
        public SkinBuildParamsSetFuture(
            ResourcesService resourcesService, IEnumerable<ILookupPart> lookupParts,
            Func<Dictionary<string, List<OrientationDefinition>>, CharacterDisplayDataFuture.SkinBuildParams> nwGenrator,
            Func<Dictionary<string, List<OrientationDefinition>>, CharacterDisplayDataFuture.SkinBuildParams> swGenrator)
        {
            _nWgenerator = nwGenrator;
            _sWgenerator = swGenrator;
            
            var futures = lookupParts.Select(it => (IFuture<KeyValuePair<string, List<OrientationDefinition>>>) new SkinPartOrientationsFuture(
                resourcesService, it.Definition.CompositeBundleName)).ToList();

            _futureCollectionFuture = new FutureCollectionFuture<KeyValuePair<string, List<OrientationDefinition>>>(futures);

            // When the collection is already settled, the result is set and the event is raised
            // inside the constructor, before any caller can subscribe, so callers need to check
            // IsCompleted and IsCancelled right after construction.
            if (_futureCollectionFuture.IsCancelled) {
                Cancel();
                return;
            }

            if (_futureCollectionFuture.IsCompleted) {
                Complete();
                return;
            }

            _futureCollectionFuture.Cancelled += FutureCollectionFutureOnCancelled;
            _futureCollectionFuture.Completed += FutureCollectionFutureOnCompleted;
        }

        /// <summary>
        /// Both handlers are removed first, whichever one fires, so neither can run again for this
        /// collection.
        /// </summary>
        private void FutureCollectionFutureOnCompleted(IFuture<IEnumerable<IFuture<KeyValuePair<string, List<OrientationDefinition>>>>> futureCollectionFuture) {
            futureCollectionFuture.Cancelled -= FutureCollectionFutureOnCancelled;
            futureCollectionFuture.Completed -= FutureCollectionFutureOnCompleted;
            
            Complete();
        }

        private void FutureCollectionFutureOnCancelled(IFuture<IEnumerable<IFuture<KeyValuePair<string, List<OrientationDefinition>>>>> futureCollectionFuture) {
            futureCollectionFuture.Cancelled -= FutureCollectionFutureOnCancelled;
            futureCollectionFuture.Completed -= FutureCollectionFutureOnCompleted;
            
            Cancel();
        }

        private void Complete()
        {
            // Each collected item is an inner future whose Result is a name-to-orientations pair;
            // ToDictionary throws if two pairs carry the same key.
            var bodyPartIndex = _futureCollectionFuture.Result.ToDictionary(x => x.Result.Key, x => x.Result.Value);

            Result = new SkinBuildParamsSet(_nWgenerator(bodyPartIndex), _sWgenerator(bodyPartIndex));
            IsCompleted = true;
            Completed(this);
        }

        private void Cancel()
        {
            IsCancelled = true;
            Cancelled(this);
        }
    }
}
