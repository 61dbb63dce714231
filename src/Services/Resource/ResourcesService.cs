/*
 * Hands out futures for typed Unity assets named within a bundle path, reusing earlier work where
 * it can. Load decides whether every name is listed as embedded. GetRemoteAssetsFuture then
 * rewrites the path, builds a ResourceBatchQuery and checks three caches in turn: finished futures
 * in _loaded, in-flight futures in _loading, and assets already extracted per bundle in _assets.
 * Otherwise it asks BundleService for the bundle and wraps it in
 * WaitForBundleAndExtractAssetsFuture; on completion the handler moves that future to _loaded and
 * records its assets. Prune drops _loaded but keeps _assets.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Utils;
using Common;
using Services.Bundle;
using Newtonsoft.Json;
using Services.Resource.Services.Resource;

namespace Services.Resource
{
    public sealed partial class ResourcesService
    {
        private readonly BundleService _bundleService;
        private readonly DefaultMonoBehaviour _coroutineHolder;
        private readonly ResourceProvider _resourceProvider;
        private const string EmbeddedResourcesConfigPath = "Configs/preloadedAssets.json";
        private const string BundleTypeConfigPath = "Configs/bundleTypes";

        /// <summary>
        /// Keyed by query and stored as object because the futures differ by T; the cast on lookup
        /// means a query must always be requested with the same T, or it throws
        /// InvalidCastException.
        /// </summary>
        private readonly Dictionary<ResourceBatchQuery, object> _loaded = new Dictionary<ResourceBatchQuery, object>();
        private readonly Dictionary<ResourceBatchQuery, object> _loading = new Dictionary<ResourceBatchQuery, object>();
        /// <summary>
        /// Maps bundle name to resource name to extracted asset, filled from every finished load so
        /// later queries for any subset of those names can be served without the bundle.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Object>> _assets = new Dictionary<string, Dictionary<string, Object>>();

        private readonly Dictionary<string, HashSet<string>> _embeddedResourcesConfig;
        private readonly Dictionary<string, List<string>> _bundleTypesConfig;

        public ResourcesService(BundleService bundleService, DefaultMonoBehaviour defaultMonoBehaviour, ResourceProvider resourceProvider)
        {
            _bundleService = bundleService;
            _coroutineHolder = defaultMonoBehaviour;
            _resourceProvider = resourceProvider;

            var embeddedResourcesConfig = Resources.Load<TextAsset>(EmbeddedResourcesConfigPath);
            if (embeddedResourcesConfig == null)
            {
                UnityEngine.Debug.LogError("Failed to get embedded resources config");
                // Returning here leaves both config fields null, and returning at the next check
                // leaves the bundle types field null; Load and GetRemoteAssetsFuture read both
                // fields.
                return;
            }
            _embeddedResourcesConfig = JsonConvert.DeserializeObject<Dictionary<string, HashSet<string>>>(embeddedResourcesConfig.text);

            var bundleTypesConfig = Resources.Load<TextAsset>(BundleTypeConfigPath);
            if (bundleTypesConfig == null)
            {
                UnityEngine.Debug.LogError("Failed to get bundle types resources config");
                return;
            }
            _bundleTypesConfig = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(bundleTypesConfig.text);
        }

        private bool UseLocalAssets
        {
            get
            {
                return false;
            }
        }

        public IFuture<T> Load<T>(string bundlePath, string resourceName)
            where T : Object
        {
            return new SingleAssetFuture<T>(Load<T>(bundlePath, new[] { resourceName }));
        }

        public IFuture<IEnumerable<KeyValuePair<string, T>>> Load<T>(string bundlePath, IEnumerable<string> resourceNames)
            where T : Object
        {
            var names = resourceNames as IList<string> ?? resourceNames.ToList();
            // Embedded only when the config lists this bundle path and every requested name under
            // it; an empty name list counts as embedded if the path is listed.
            var isEmbedded = _embeddedResourcesConfig.TryGetValue(bundlePath, out var assets) && names.All(it => assets.Contains(it));

            return (!UseLocalAssets)
                ? GetRemoteAssetsFuture<T>(bundlePath, names, isEmbedded)
                : GetLocalAssetsFuture<T>(bundlePath, names);
        }

        private IFuture<IEnumerable<KeyValuePair<string, T>>> GetLocalAssetsFuture<T>(string bundlePath, IEnumerable<string> resourceNames)
            where T : Object
        {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                var future = new EditorAssetsFuture<T>(bundlePath, resourceNames, _coroutineHolder);
                return future;
            }

            return new LocalAssetsFuture<T>(bundlePath, resourceNames);
        }

        private IFuture<IEnumerable<KeyValuePair<string, T>>> GetRemoteAssetsFuture<T>(string bundlePath, IList<string> resourceNames, bool isEmbedded)
                where T : Object
        {
            if (isEmbedded)
            {
                // Prefixing happens before the individual-bundle check, so an embedded path's
                // first segment becomes "preloaded".
                bundlePath = "preloaded/" + bundlePath;
            }

            // The indexer throws if the config has no "individual_bundles" key. When the
            // lowercased first path segment is listed there, the first resource's file name
            // without extension is appended: "characters/hero" with "Hero.prefab" becomes
            // "characters/hero/Hero". An empty name list throws here.
            if (_bundleTypesConfig["individual_bundles"].Contains(bundlePath.Split('/').First().ToLower()))
            {
                bundlePath += "/" + Path.GetFileNameWithoutExtension(resourceNames.First());
            }

            var query = new ResourceBatchQuery(bundlePath, resourceNames);

            if (_loaded.ContainsKey(query))
            {
                return (IFuture<IEnumerable<KeyValuePair<string, T>>>)_loaded[query];
            }

            if (_loading.ContainsKey(query))
            {
                return (IFuture<IEnumerable<KeyValuePair<string, T>>>)_loading[query];
            }

            // When earlier loads already extracted every requested name from this bundle, the
            // result is built from _assets without touching the bundle, and this combination of
            // names is remembered in _loaded.
            if (_assets.ContainsKey(query.BundleName))
            {
                var bundle = _assets[query.BundleName];
                if (query.ResourceNames.All(bundle.ContainsKey))
                {
                    var result = query.ResourceNames.ToDictionary(n => n, n => (T)bundle[n]);
                    var instantFuture = new InstantFuture<IEnumerable<KeyValuePair<string, T>>>(result);
                    _loaded[query] = instantFuture;
                    return instantFuture;
                }
            }

            var future = new WaitForBundleAndExtractAssetsFuture<T>(_bundleService.GetBundle(query.BundleName, isEmbedded), query.ResourceNames,
                _coroutineHolder, isEmbedded);
            // An instantly cancelled future is neither cached nor subscribed, so the next
            // identical call tries again.
            if (future.IsCancelled)
            {
                UnityEngine.Debug.LogError(string.Format("[ResourcesService] Instant fail: {0}", query));
                return future;
            }

            if (future.IsCompleted)
            {
                // An already finished future is replaced by an InstantFuture holding the same
                // result, then cached both by query and per asset.
                var instantFuture = new InstantFuture<IEnumerable<KeyValuePair<string, T>>>(future.Result);
                _loaded[query] = instantFuture;
                CacheAssets(query.BundleName, future.Result);
                return instantFuture;
            }

            // Must be stored before subscribing: both handlers find the query by searching
            // _loading for this exact future.
            _loading[query] = future;
            future.Completed += OnFutureCompleted;
            future.Cancelled += OnFutureCancelled;

            return future;
        }

        public void Prune()
        {
            // Only finished futures are dropped; _loading and _assets keep their entries, so the
            // extracted assets stay referenced and can still answer later queries.
            _loaded.Clear();
            Resources.UnloadUnusedAssets();
            _bundleService.Prune();
        }

        private void CacheAssets<T>(string bundleName, IEnumerable<KeyValuePair<string, T>> assets) where T : Object
        {
            if (!_assets.ContainsKey(bundleName))
            {
                _assets[bundleName] = new Dictionary<string, Object>();
            }

            foreach (var keypair in assets)
            {
                _assets[bundleName][keypair.Key] = keypair.Value;
            }
        }

        private void OnFutureCompleted<T>(IFuture<IEnumerable<KeyValuePair<string, T>>> future) where T : Object
        {
            future.Completed -= OnFutureCompleted;
            future.Cancelled -= OnFutureCancelled;
            // Linear reverse lookup by reference; First throws if the future is no longer in
            // _loading.
            var query = _loading.First(pair => pair.Value == future).Key;
            _loading.Remove(query);
            _loaded[query] = future;
            CacheAssets(query.BundleName, future.Result);
        }

        private void OnFutureCancelled<T>(IFuture<IEnumerable<KeyValuePair<string, T>>> future) where T : Object
        {
            future.Completed -= OnFutureCompleted;
            future.Cancelled -= OnFutureCancelled;
            var query = _loading.First(pair => pair.Value == future).Key;
            // Not kept, so the same query is tried again next time.
            _loading.Remove(query);
            UnityEngine.Debug.LogError(string.Format("[ResourcesService] Failed to load: {0}", query));
        }
    }
}
