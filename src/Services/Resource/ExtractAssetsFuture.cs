using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace Services.Resource
{
	/// <summary>
	/// Создание ссылок на экстернальные ассеты.
	/// </summary>
	internal class ExtractAssetsFuture<T> : IFuture<IEnumerable<KeyValuePair<string, T>>>
		where T : UnityEngine.Object
	{

		#region events

		/// <summary>
		/// Вызывается когда процесс извлечения был завершен.
		/// </summary>
		public event Action<IFuture<IEnumerable<KeyValuePair<string, T>>>> Completed = delegate {};

		/// <summary>
		/// Вызывается когда процесс извлечения был отменен.
		/// </summary>
		public event Action<IFuture<IEnumerable<KeyValuePair<string, T>>>> Cancelled = delegate {};

		#endregion

		public ExtractAssetsFuture(
			UnityEngine.AssetBundle bundle,
			IEnumerable<string> resourceNames,
			DefaultMonoBehaviour coroutineHolder,
			bool isEmbedded)
		{
			// StartCoroutine runs the body up to its first yield inside this constructor. With an
			// embedded bundle nothing yields, so an event can fire before any handler is attached;
			// callers should also check IsCompleted or IsCancelled.
			coroutineHolder.StartCoroutine(ExtractAssets(bundle, resourceNames, isEmbedded));
		}

		#region IFuture

		public bool IsCompleted { get; private set; }

		public bool IsCancelled { get; private set; }

		public IEnumerable<KeyValuePair<string, T>> Result { get; private set; }

		#endregion

		#region private

		/// <summary>
		/// Получает остальные ассеты из бандла.
		/// </summary>
		/// <param name="bundle">Бандл, из которого производится извлечение.</param>
		/// <param name="resourceNames">Имена ассетов, которые нужно извлечь.</param>
		/// <param name="isEmbedded">Флаг, указывающий, был ли сохранен бандл на диск или сразу запакован в билд.</param>
		/// <returns>Корутина.</returns>
		IEnumerator ExtractAssets(
			UnityEngine.AssetBundle bundle,
			IEnumerable<string> resourceNames,
			bool isEmbedded)
		{

			var result = new Dictionary<string, T>();

			foreach (var resourceName in resourceNames)
			{
				T asset;
				if (!isEmbedded)
				{
					// A bundle saved to disk is read one item per asynchronous request, spreading
					// the work over frames. An embedded bundle loads each item synchronously.
					var request = bundle.LoadAssetAsync<T>(resourceName);

					while (!request.isDone)
					{
						yield return request;
					}

					asset = request.asset as T;
				}
				else
				{
					asset = bundle.LoadAsset<T>(resourceName);
				}

				// A missing item, or one not of type T, cancels the whole extraction. Items
				// already gathered are dropped and Result stays null.
				if (asset == null)
				{
					Debug.LogError(string.Format(
						"Failed to extract asset '{0}' from bundle '{1}'", resourceName, bundle.name));
					IsCancelled = true;
					Cancelled(this);
					yield break;
				}

				// A repeated name makes Add throw, which stops the coroutine without raising
				// either event.
				result.Add(resourceName, asset);
			}

			Result = result;
			IsCompleted = true;
			Completed(this);
		}

		#endregion

	}

}
