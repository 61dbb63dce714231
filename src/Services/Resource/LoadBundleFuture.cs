/*
 * Downloads an asset bundle from a URL through Unity's bundle cache, in a coroutine started by the
 * constructor, and reports the outcome through IsCompleted or IsCancelled and the matching event.
 * The bundle is stored in the cache under a name built from the URL and a version parsed from
 * hash128.
 */
using System;
using System.Collections;
using UnityEngine;
using Utils;

namespace Services.Resource
{
	/// <summary>
	/// Загрузка бандла.
	/// </summary>
	internal class LoadBundleFuture : IFuture<UnityEngine.AssetBundle>
	{

		#region events

		/// <summary>
		/// Вызывается когда процесс загрузки был завершен.
		/// </summary>
		public event Action<IFuture<AssetBundle>> Completed = delegate {};

		/// <summary>
		/// Вызывается когда процесс загрузки был отменен.
		/// </summary>
		public event Action<IFuture<AssetBundle>> Cancelled = delegate {};

		#endregion

		public LoadBundleFuture(string url, DefaultMonoBehaviour coroutineHolder, string hash128, uint crc)
		{
			coroutineHolder.StartCoroutine(LoadBundle(url, hash128, crc));
		}

		#region IFuture

		public bool IsCompleted { get; private set; }

		public bool IsCancelled { get; private set; }

		public AssetBundle Result { get; private set; }

		#endregion

		#region private

		IEnumerator LoadBundle(string url, string hash128, uint crc)
		{
			// The cache name is the URL with each slash replaced, so "a/b/c" becomes "a__b__c";
			// Hash128.Parse turns the hex string into the version to match.
			var cache = new CachedAssetBundle(url.Replace("/", "__"), Hash128.Parse(hash128));

			// Logs true when this name and version are already cached, so the request below is
			// expected to load without downloading.
			Debug.LogFormat("<color>{0}</color>", Caching.IsVersionCached(cache));
			var request = WWW.LoadFromCacheOrDownload(url, cache, 0);
			yield return request;

			// A non-null error means the download or cache load failed; the request is disposed on
			// this path as on the others.
			if (request.error != null)
			{
				Debug.LogError(string.Format(
					"Failed to load asset bundle from {0}: {1}", url, request.error));
				IsCancelled = true;
				Cancelled(this);
				request.Dispose();
				yield break;
			}

			Result = request.assetBundle;

			// A request without an error can still yield no bundle, which is treated as a
			// cancellation too.
			if (Result == null)
			{
				Debug.LogError(string.Format("Got an empty asset bundle from {0}", url));
				IsCancelled = true;
				Cancelled(this);
				request.Dispose();
				yield break;
			}

			request.Dispose();
			IsCompleted = true;
			Completed(this);
		}

		#endregion

	}
}
