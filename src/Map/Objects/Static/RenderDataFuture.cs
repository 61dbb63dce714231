/*
 * Loads everything needed to draw one static map object and exposes it as a single future of
 * RenderData. The constructor starts a rotation-definition future for the object's bundle,
 * rotation and pattern. That future yields the rotation definition and a flip flag; the handler
 * then starts sprite loads for the definition's parts and passes them, with a RenderDataFactory,
 * to a future that waits for the sprites and builds the RenderData. Its outcome is copied into
 * Result and raised again as this future's Completed or Cancelled.
 */
using System;
using System.Collections.Generic;
using Isometric;
using ModestTree.Util;
using Services.Resource;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Map.Objects.Static
{
    public class RenderDataFuture : IFuture<RenderData>
    {
        private readonly ResourcesService                        _resources;
        private readonly IsometricProjector                                       _projector;
        private readonly ViewingOptions                                           _viewingOptions;
        private readonly Definitions.StaticObjectDefinition      _definition;
        private readonly StaticObjectRotation                    rotation;
        private readonly MapSortingLayer                                          _isoLayer;
        private readonly string                                                   _pattern;
        public           RenderData                                               Result      { get; private set; }
        public           bool                                                     IsCompleted { get; private set; }
        public           bool                                                     IsCancelled { get; private set; }

        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check even when
        /// nobody subscribed.
        /// </summary>
        public event Action<IFuture<RenderData>> Completed = future => { };

        public event Action<IFuture<RenderData>> Cancelled = future => { };

        public RenderDataFuture(ResourcesService resources, IsometricProjector projector, ViewingOptions viewingOptions, Definitions.StaticObjectDefinition definition, StaticObjectRotation rotation, MapSortingLayer isoLayer, string pattern)
        {
            _resources = resources;
            _projector = projector;
            _viewingOptions = viewingOptions;
            _definition = definition;
            _isoLayer = isoLayer;
            _pattern = pattern;

            StaticObjectRotationDefenitionFuture _defFlipFuture = new StaticObjectRotationDefenitionFuture(resources, _definition.CompositeBundleName, rotation, _pattern);
            // A rotation future that has already finished is handled at once instead of through
            // events, so the whole chain can finish inside this constructor; callers must check
            // IsCompleted and IsCancelled before subscribing.
            if (_defFlipFuture.IsCompleted)
            {
                OnRotationCompleted(_defFlipFuture);
                return;
            }
            if (_defFlipFuture.IsCancelled)
            {
                OnRotationCanleled(_defFlipFuture);
                return;
            }

            _defFlipFuture.Completed += OnRotationCompleted;
            _defFlipFuture.Cancelled += OnRotationCanleled;
        }

        private void OnRotationCompleted(IFuture<ValuePair<Definitions.StaticObjectRotationDefinition, bool>> defFlipFuture)
        {
            // Detaching first is harmless on the direct call from the constructor, because
            // removing a handler that was never added does nothing.
            defFlipFuture.Completed -= OnRotationCompleted;
            defFlipFuture.Cancelled -= OnRotationCanleled;
            
            // First is the rotation definition and Second says whether it is drawn flipped; both
            // go into the RenderDataFactory.
            Definitions.StaticObjectRotationDefinition _data = defFlipFuture.Result.First;
            bool _isFlipped = defFlipFuture.Result.Second;
            
            // Keyed by resource name, so Floor, Cover and IsometricIntact must have distinct
            // names, since Dictionary.Add throws on a duplicate key. Null parts are skipped,
            // leaving zero to three loaders, all from the definition's composite bundle.
            Dictionary<string, IFuture<Sprite>> _spriteLoaders = new Dictionary<string, IFuture<Sprite>>();
            if (_data.Floor != null)
                _spriteLoaders.Add(_data.Floor.ResourceName, _resources.Load<Sprite>(_definition.CompositeBundleName, _data.Floor.ResourceName));
            if (_data.Cover != null)
                _spriteLoaders.Add(_data.Cover.ResourceName, _resources.Load<Sprite>(_definition.CompositeBundleName, _data.Cover.ResourceName));
            if (_data.IsometricIntact != null)
                _spriteLoaders.Add(_data.IsometricIntact.ResourceName, _resources.Load<Sprite>(_definition.CompositeBundleName, _data.IsometricIntact.ResourceName));
            
            FutureCollectionFuture<Sprite> _spritesLoader = new FutureCollectionFuture<Sprite>(_spriteLoaders.Values);
            RenderDataFactory _renderDataFactory = new RenderDataFactory(_data, _isFlipped, _isoLayer, _projector, _viewingOptions);

            // The wait future gets both the combined sprite loader and the same loaders keyed by
            // name, so the factory can match sprites to the parts that requested them.
            WaitForSptiresAndRenderDataFuture _waitForSptiresAndRenderDataFuture = new WaitForSptiresAndRenderDataFuture(_spritesLoader, _spriteLoaders, _renderDataFactory);

            // Cancellation is checked before completion here; as in the constructor, a wait future
            // that has already finished is handled directly.
            if (_waitForSptiresAndRenderDataFuture.IsCancelled)
            {
                OnCancel(_waitForSptiresAndRenderDataFuture);
                return;
            }

            if (_waitForSptiresAndRenderDataFuture.IsCompleted)
            {
                OnComplete(_waitForSptiresAndRenderDataFuture);
                return;
            }
            _waitForSptiresAndRenderDataFuture.Completed += OnComplete;
            _waitForSptiresAndRenderDataFuture.Cancelled += OnCancel;
        }

        /// <summary>
        /// Detaches, then marks this future cancelled and raises Cancelled so subscribers hear
        /// back.
        /// </summary>
        private void OnRotationCanleled(IFuture<ValuePair<Definitions.StaticObjectRotationDefinition, bool>> defFlipFuture)
        {
            defFlipFuture.Completed -= OnRotationCompleted;
            defFlipFuture.Cancelled -= OnRotationCanleled;

            IsCancelled = true;
            Cancelled(this);
        }

        private void OnComplete(IFuture<RenderData> future)
        {
            future.Completed -= OnComplete;
            future.Cancelled -= OnCancel;

            // Result and IsCompleted are set before Completed is raised, so subscribers reading
            // them from the handler see the final state.
            Result = future.Result;
            IsCompleted = true;
            Completed(this);
        }

        private void OnCancel(IFuture<RenderData> future)
        {
            future.Completed -= OnComplete;
            future.Cancelled -= OnCancel;
            
            // Result keeps its default value on this path; only the cancelled flag and event
            // signal the outcome.
            IsCancelled = true;
            Cancelled(this);
        }
    }
}
