/*
 * Loads every sprite that a skin map refers to and, once all have loaded, asks a SkinFactory to
 * build the skin from the map and the loaded sprites. One load future is started per distinct
 * asset key. This future subscribes only to the loads still pending, builds the skin when the last
 * one completes, and cancels itself as soon as any load is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Resource;
using Spine;
using UnityEngine;
using Utils;
using Skin = Spine.Skin;

namespace Services.Skinning
{
    public class SkinFuture : IFuture<Skin>
    {
        public event Action<IFuture<Skin>> Completed = x => { };
        public event Action<IFuture<Skin>> Cancelled = x => { };
        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }
        public Skin Result { get; private set; }
        
        private readonly ResourcesService _resources;
        private readonly IEnumerable<KeyValuePair<AttachmentKey, SkinAssetKey>> _skinMap;
        private readonly SkinFactory _factory;
        /// <summary>
        /// Keyed by asset key. Map entries that point to the same asset key share one future.
        /// </summary>
        private readonly Dictionary<SkinAssetKey, IFuture<Sprite>> _spriteFutures;

        public SkinFuture(ResourcesService resourcesService,
            IEnumerable<KeyValuePair<AttachmentKey, SkinAssetKey>> skinMap,
            SkinFactory factory)
        {
            _resources = resourcesService;
            _skinMap = skinMap;
            _factory = factory;

            //Create asset futures
            _spriteFutures = _skinMap
                .Select(pair => pair.Value)
                .Distinct()
                .ToDictionary(
                    key => key,
                    key => _resources.Load<Sprite>(key.BundlePath, key.ResourceName));

            //If one of the futures was already cancelled, this future is cancelled as well
            if (_spriteFutures.Values.Any(future => future.IsCancelled))
            {
                DoCancel();
                return;
            }

            // With no pending loads, which includes an empty skin map, All is true and the skin is
            // built at once inside the constructor, before any caller can subscribe to Completed.
            if (_spriteFutures.Values.All(future => future.IsCompleted))
            {
                DoComplete();
                return;
            }

            //Don't wait for futures that already completed
            _spriteFutures.Values.Where(future => !future.IsCompleted)
                .ToList()
                .ForEach(future =>
                {
                    future.Completed += OnSpriteCompleted;
                    future.Cancelled += OnSpriteCancelled;
                });
        }

        private void OnSpriteCompleted(IFuture<Sprite> source) {
            source.Completed -= OnSpriteCompleted;
            source.Cancelled -= OnSpriteCancelled;

            // Completion is checked over all futures, so the skin is built only when the last
            // pending load finishes, whatever order the loads finish in.
            if (_spriteFutures.Values.All(future => future.IsCompleted)) {
                DoComplete();
            }
        }

        /// <summary>
        /// Handlers are removed from every future not yet completed, so a later completion of
        /// another load cannot build the skin after this future has been cancelled.
        /// </summary>
        private void OnSpriteCancelled(IFuture<Sprite> source) {
            //Unregister from remaining futures
            _spriteFutures.Values.Where(future => !future.IsCompleted)
                .ToList()
                .ForEach(future =>
                {
                    future.Completed -= OnSpriteCompleted;
                    future.Cancelled -= OnSpriteCancelled;
                });
            
            DoCancel();
        }

        private void DoComplete()
        {
            // The factory receives one sprite per distinct asset key and matches them back to map
            // entries itself, so entries that share a key reuse one sprite.
            var spriteDictionary = _spriteFutures.ToDictionary(pair => pair.Key, pair => pair.Value.Result);
            Result = _factory.CreateSkin(_skinMap, spriteDictionary);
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
