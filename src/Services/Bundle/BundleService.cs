/*
 * Loads Unity asset bundles from the streaming assets folder or from a remote resources server,
 * and keeps one future per bundle name. GetBundle checks the finished and in-flight caches first,
 * so repeated requests for the same name share a single load. In-flight futures move to the
 * finished cache, or are dropped, through completion and cancellation handlers that unsubscribe
 * themselves. Remote loads need Init to have supplied a revision and a manifest with each bundle's
 * hash and CRC. Prune unloads the finished bundles and empties that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModestTree;
using Services.Resource;
using Utils;
using Zenject;
using Object = UnityEngine.Object;

namespace Services.Bundle
{
    public class BundleService
    {
        [Inject]
        private ApplicationConfig _appConfig;

        [Inject]
        private DefaultMonoBehaviour _coroutineHolder;

        /// <summary>
        /// Appended as the query string of every remote URL; only Init sets it.
        /// </summary>
        private string _revision;
        private Crc32Manifest _crc32Manifest;

        /// <summary>
        /// Keyed by bundle name; holds running futures, each subscribed to the two handlers below
        /// until it finishes or is cancelled.
        /// </summary>
        private readonly Dictionary<string, IFuture<UnityEngine.AssetBundle>> _loading =
            new Dictionary<string, IFuture<UnityEngine.AssetBundle>>();

        /// <summary>
        /// Keyed by bundle name; holds finished results wrapped in InstantFuture, so later callers
        /// get an already completed future.
        /// </summary>
        private readonly Dictionary<string, IFuture<UnityEngine.AssetBundle>> _loaded =
            new Dictionary<string, IFuture<UnityEngine.AssetBundle>>();

        /// <summary>
        /// Must run before any remote GetBundle; a null or empty revision throws
        /// ArgumentNullException.
        /// </summary>
        public void Init(string revision, Crc32Manifest manifest)
        {
            _crc32Manifest = manifest;

            if (string.IsNullOrEmpty(revision))
            {
                throw new ArgumentNullException("revision");
            }

            _revision = revision;
        }

        public IFuture<UnityEngine.AssetBundle> GetBundle(string bundleName, bool isEmbedded)
        {
            if (_loaded.ContainsKey(bundleName))
            {
                return _loaded[bundleName];
            }

            if (_loading.ContainsKey(bundleName))
            {
                return _loading[bundleName];
            }

            IFuture<UnityEngine.AssetBundle> loadBundleFuture;

            if (isEmbedded)
            {
                loadBundleFuture = new LoadBundleFromFileFuture(UnityEngine.Application.streamingAssetsPath + "/Bundles/" + bundleName, _coroutineHolder);
            }
            else
            {
                // First throws InvalidOperationException when no manifest entry has this name; the
                // entry's hash and CRC go to the loader.
                Crc32Manifest.ManifestEntry entry = _crc32Manifest.entries.First(it => it.name == bundleName);
                loadBundleFuture = new LoadBundleFuture(GetBundleUrl(bundleName), _coroutineHolder, entry.Hash128, entry.crc32);
            }

            // A future cancelled at construction is returned without caching, so a later call for
            // the same name starts a new load.
            if (loadBundleFuture.IsCancelled)
            {
                UnityEngine.Debug.LogError(string.Format("[BundleService:{0}] Instant fail: {1}", isEmbedded ? "local" : "remote", bundleName));
                return loadBundleFuture;
            }

            if (loadBundleFuture.IsCompleted)
            {
                // Wraps a synchronously finished load so the cache holds the same InstantFuture
                // shape that OnBundleCompleted stores.
                loadBundleFuture = new InstantFuture<UnityEngine.AssetBundle>(loadBundleFuture.Result);

                _loaded[bundleName] = loadBundleFuture;
                return _loaded[bundleName];
            }
            else
            {
                // Stored before subscribing because both handlers find the future in _loading by
                // reference.
                _loading[bundleName] = loadBundleFuture;
                loadBundleFuture.Completed += OnBundleCompleted;
                loadBundleFuture.Cancelled += OnBundleCancelled;
                return loadBundleFuture;
            }
        }

        public void Prune()
        {
            // Unload(false) frees bundle data but keeps assets already loaded from it; entries in
            // _loading are untouched.
            _loaded.Values.Select(future => future.Result).ForEach(b => { b.Unload(false); });
            _loaded.Clear();
        }

        private void OnBundleCompleted(IFuture<UnityEngine.AssetBundle> future)
        {
            future.Completed -= OnBundleCompleted;
            future.Cancelled -= OnBundleCancelled;
            
            // The future carries no name, so the key is found by scanning _loading for this exact
            // instance.
            string bundlePath = _loading.First(pair => pair.Value == future).Key;
            _loading.Remove(bundlePath);
            
            _loaded[bundlePath] = new InstantFuture<UnityEngine.AssetBundle>(future.Result);
        }

        private void OnBundleCancelled(IFuture<UnityEngine.AssetBundle> future)
        {
            future.Completed -= OnBundleCompleted;
            future.Cancelled -= OnBundleCancelled;
            
            // Cancelled loads are dropped rather than cached, so the next GetBundle for this name
            // retries.
            string bundlePath = _loading.First(pair => pair.Value == future).Key;
            _loading.Remove(bundlePath);
            
            UnityEngine.Debug.LogError(string.Format("Unable to load bundle '{0}'", bundlePath));
        }

        private string GetBundleUrl(string bundlePath)
        {
            if (string.IsNullOrEmpty(_revision))
            {
                throw new Exception("No revision has been provided, call Init first");
            }

            // No separator is inserted: base URL "…/res/", bundle "ui" and revision "abc" give
            // "…/res/ui?abc".
            return _appConfig.Servers.ResourcesBaseUrl + bundlePath + "?" + _revision;
        }
    }

    /// <summary>
    /// Serializable manifest listing the name, CRC32 and Hash128 string of each remote bundle;
    /// GetBundle passes the last two to LoadBundleFuture.
    /// </summary>
    [Serializable]
    public sealed class Crc32Manifest
    {
        [Serializable]
        public sealed class ManifestEntry
        {
            public string name;
            public uint crc32;
            public string Hash128;
        }

        public ManifestEntry[] entries;
    }
}
