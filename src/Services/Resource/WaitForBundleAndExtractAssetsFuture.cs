/*
 * Chains two asynchronous steps: it waits for an AssetBundle future, then starts an
 * ExtractAssetsFuture on the loaded bundle and exposes that future's name-to-asset pairs as its
 * own Result. The constructor checks the bundle future's state first, so a bundle that is already
 * loaded or cancelled is handled synchronously; otherwise OnBundleCompleted and OnBundleCancelled
 * are subscribed. Every handler unsubscribes both handlers of its pair before acting. Cancellation
 * at either step sets IsCancelled and raises Cancelled, and completion copies the extracted result
 * before setting IsCompleted and raising Completed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;
using Object = UnityEngine.Object;

namespace Services.Resource
{
    internal partial class WaitForBundleAndExtractAssetsFuture<T> : IFuture<IEnumerable<KeyValuePair<string, T>>>
        where T : Object
    {
        /// <summary>
        /// These three values are kept only to be passed on to ExtractAssetsFuture once the bundle
        /// is available.
        /// </summary>
        private readonly IEnumerable<string> _resourceNames;
        private readonly DefaultMonoBehaviour _coroutineHolder;
        private readonly bool _isEmbedded;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action<IFuture<IEnumerable<KeyValuePair<string, T>>>> Completed = (a) => { };
        public event Action<IFuture<IEnumerable<KeyValuePair<string, T>>>> Cancelled = (a) => { };
        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }

        public IEnumerable<KeyValuePair<string, T>> Result { get; private set; }

        public WaitForBundleAndExtractAssetsFuture(
            IFuture<AssetBundle> bundleFuture,
            IEnumerable<string> resourceNames,
            DefaultMonoBehaviour coroutineHolder, 
            bool isEmbedded)
        {
            _resourceNames = resourceNames;
            _coroutineHolder = coroutineHolder;
            _isEmbedded = isEmbedded;

            // When this branch runs inside the constructor, the caller has no reference yet and
            // cannot have subscribed, so callers must check IsCancelled and IsCompleted after
            // construction.
            if (bundleFuture.IsCancelled)
            {
                IsCancelled = true;
                Cancelled(this);
            }
            else if (bundleFuture.IsCompleted)
            {
                var assetsExtractionFuture = new ExtractAssetsFuture<T>(bundleFuture.Result, _resourceNames, _coroutineHolder, _isEmbedded);

                // The handlers are attached and then invoked directly, and OnAssetsCompleted
                // removes them again, so the already finished extraction is reported once.
                if (assetsExtractionFuture.IsCompleted)
                {
                    assetsExtractionFuture.Completed += OnAssetsCompleted;
                    assetsExtractionFuture.Cancelled += OnAssetsCancelled;
                    OnAssetsCompleted(assetsExtractionFuture);
                }
                else if (assetsExtractionFuture.IsCancelled)
                {
                    // No handlers were attached here, and removing an unattached handler in
                    // OnAssetsCancelled does nothing in C#.
                    OnAssetsCancelled(assetsExtractionFuture);
                }
                else
                {
                    assetsExtractionFuture.Completed += OnAssetsCompleted;
                    assetsExtractionFuture.Cancelled += OnAssetsCancelled;    
                }
            }
            else
            {
                bundleFuture.Completed += OnBundleCompleted;
                bundleFuture.Cancelled += OnBundleCancelled;
            }
        }

        private void OnBundleCompleted(IFuture<AssetBundle> bundleFuture)
        {
            bundleFuture.Completed -= OnBundleCompleted;
            bundleFuture.Cancelled -= OnBundleCancelled;

            // The handlers are attached before the state check so that an extraction that is still
            // running and one that has already finished both go through the same handlers, which
            // detach themselves.
            var assetsExtractionFuture = new ExtractAssetsFuture<T>(bundleFuture.Result, _resourceNames, _coroutineHolder, _isEmbedded);
            assetsExtractionFuture.Completed += OnAssetsCompleted;
            assetsExtractionFuture.Cancelled += OnAssetsCancelled;

            if (assetsExtractionFuture.IsCompleted)
            {
                OnAssetsCompleted(assetsExtractionFuture);
            }
            else if (assetsExtractionFuture.IsCancelled)
            {
                OnAssetsCancelled(assetsExtractionFuture);
            }
        }

        private void OnBundleCancelled(IFuture<AssetBundle> bundleFuture)
        {
            bundleFuture.Completed -= OnBundleCompleted;
            bundleFuture.Cancelled -= OnBundleCancelled;
            IsCancelled = true;
            Cancelled(this);
        }

        private void OnAssetsCompleted(IFuture<IEnumerable<KeyValuePair<string, T>>> assetsFuture)
        {
            assetsFuture.Completed -= OnAssetsCompleted;
            assetsFuture.Cancelled -= OnAssetsCancelled;
            // Result is assigned before IsCompleted and the event, so listeners reading Result in
            // Completed see the value.
            Result = assetsFuture.Result;
            IsCompleted = true;
            Completed(this);
        }

        private void OnAssetsCancelled(IFuture<IEnumerable<KeyValuePair<string, T>>> assetsFuture)
        {
            assetsFuture.Completed -= OnAssetsCompleted;
            assetsFuture.Cancelled -= OnAssetsCancelled;
            IsCancelled = true;
            Cancelled(this);
        }
    }
}
