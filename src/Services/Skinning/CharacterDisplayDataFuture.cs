/*
 * Builds a CharacterDisplayData asynchronously in two stages. First it waits for a
 * SkinBuildParamsSet future. Then it starts one SkinFuture for each parameter set through the
 * ResourcesService and finishes when both skins are done. Toggles are stored in the first stage
 * and paired with the matching skin in Complete, and a cancellation at either stage cancels this
 * future. Results that are already available complete or cancel the future inside the constructor,
 * before any caller can subscribe, so callers should read IsCompleted and IsCancelled after
 * construction.
 */
using System;
using System.Collections.Generic;
using Services.Resource;
using Skinning;
using Utils;

namespace Services.Skinning
{
    public class CharacterDisplayDataFuture : IFuture<CharacterDisplayData>
    {
        /// <summary>
        /// These are the inputs for one skin: a map from attachment key to asset key, the toggled
        /// attachment keys, and the factory that SkinFuture uses.
        /// </summary>
        public class SkinBuildParams
        {
            public readonly System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Services.Skinning.AttachmentKey, Services.Skinning.SkinAssetKey>> SkinMap;
            public readonly System.Collections.Generic.IEnumerable<Services.Skinning.AttachmentKey> Toggles;
            public readonly Services.Skinning.SkinFactory SkinFactory;

            public SkinBuildParams(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Services.Skinning.AttachmentKey, Services.Skinning.SkinAssetKey>> skinMap, System.Collections.Generic.IEnumerable<Services.Skinning.AttachmentKey> toggles, Services.Skinning.SkinFactory skinFactory)
            {
                SkinMap = skinMap;
                Toggles = toggles;
                this.SkinFactory = skinFactory;
            }
        }

        public CharacterDisplayDataFuture(ResourcesService resourcesService, IFuture<SkinBuildParamsSet> skinBuildParamsSetFuture)
        {
            _resourcesService = resourcesService;

            if (skinBuildParamsSetFuture.IsCancelled)
            {
                Cancel();
            }
            else if (skinBuildParamsSetFuture.IsCompleted)
            {
                OnSkinBuildParamsReady(skinBuildParamsSetFuture.Result);
            }
            else
            {
                skinBuildParamsSetFuture.Cancelled += SkinBuildParamsSetFutureOnCancelled;
                skinBuildParamsSetFuture.Completed += SkinBuildParamsSetFutureOnCompleted;
            }

            
        }

        private void SkinBuildParamsSetFutureOnCompleted(IFuture<SkinBuildParamsSet> skinBuildParamsSetFuture)
        {
            skinBuildParamsSetFuture.Cancelled -= SkinBuildParamsSetFutureOnCancelled;
            skinBuildParamsSetFuture.Completed -= SkinBuildParamsSetFutureOnCompleted;
            OnSkinBuildParamsReady(skinBuildParamsSetFuture.Result);
        }

        private void SkinBuildParamsSetFutureOnCancelled(IFuture<SkinBuildParamsSet> skinBuildParamsSetFuture)
        {
            skinBuildParamsSetFuture.Cancelled -= SkinBuildParamsSetFutureOnCancelled;
            skinBuildParamsSetFuture.Completed -= SkinBuildParamsSetFutureOnCompleted;
            Cancel();
        }

        /// <summary>
        /// Both SkinFutures are created before either state is checked, so they run side by side.
        /// </summary>
        private void OnSkinBuildParamsReady(SkinBuildParamsSet skinBuildParamsSet)
        {
            _nwToggles = skinBuildParamsSet.NwParams.Toggles;
            _swToggles = skinBuildParamsSet.SwParams.Toggles;
            _nwFuture = new SkinFuture(_resourcesService, skinBuildParamsSet.NwParams.SkinMap, skinBuildParamsSet.NwParams.SkinFactory);
            _swFuture = new SkinFuture(_resourcesService, skinBuildParamsSet.SwParams.SkinMap, skinBuildParamsSet.SwParams.SkinFactory);

            // Cancellation is checked first, so a single cancelled skin cancels the whole future
            // even if the other skin has already completed.
            if (_nwFuture.IsCancelled || _swFuture.IsCancelled)
            {
                Cancel();
            }
            else if (_nwFuture.IsCompleted && _swFuture.IsCompleted)
            {
                Complete();
            }
            else
            {
                // Both skins share the same handlers, and whichever of them finishes last triggers
                // Complete.
                _nwFuture.Completed += OnSkinComplete;
                _nwFuture.Cancelled += OnSkinCancel;

                _swFuture.Completed += OnSkinComplete;
                _swFuture.Cancelled += OnSkinCancel;
            }
        }

        private void OnSkinComplete(IFuture<Spine.Skin> skinFuture)
        {
            skinFuture.Completed -= OnSkinComplete;
            skinFuture.Cancelled -= OnSkinCancel;

            // Each completion detaches only its own handlers. For example, if Nw finishes first,
            // nothing else happens; when Sw then finishes, both are complete and Complete runs.
            if (_nwFuture.IsCompleted && _swFuture.IsCompleted)
            {
                Complete();
            }
        }

        private void OnSkinCancel(IFuture<Spine.Skin> skinFuture)
        {
            // Handlers are removed from both skins, so a later completion of the other skin cannot
            // call Complete after this future has been cancelled.
            _nwFuture.Completed -= OnSkinComplete;
            _nwFuture.Cancelled -= OnSkinCancel;

            _swFuture.Completed -= OnSkinComplete;
            _swFuture.Cancelled -= OnSkinCancel;

            Cancel();
        }

        private void Complete()
        {
            // This reads both Result values, so it may only run after both skin futures have
            // completed.
            var nwDisplayData = new SkeletonDisplayData(_nwFuture.Result, _nwToggles);
            var swDisplayData = new SkeletonDisplayData(_swFuture.Result, _swToggles);

            Result = new CharacterDisplayData(nwDisplayData, swDisplayData);
            IsCompleted = true;
            Completed(this);
        }

        private void Cancel()
        {
            IsCancelled = true;
            Cancelled(this);
        }

        // IFUTURE PART

        public event Action<IFuture<CharacterDisplayData>> Completed = (a) => { };
        public event Action<IFuture<CharacterDisplayData>> Cancelled = (a) => { };

        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }

        public CharacterDisplayData Result { get; private set; }

        /// <summary>
        /// These fields are set in OnSkinBuildParamsReady and remain null until the build
        /// parameters have arrived.
        /// </summary>
        private IEnumerable<AttachmentKey> _nwToggles;
        private IEnumerable<AttachmentKey> _swToggles;
        private IFuture<Spine.Skin> _nwFuture;
        private IFuture<Spine.Skin> _swFuture;
        private readonly ResourcesService _resourcesService;
    }
}
