using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace Services.Resource {
  /// <summary>
  /// Создание ссылок на экстернальные ассеты без скачивания. Работает только в редакторе.
  /// </summary>
  internal class EditorAssetsFuture<T> : IFuture<IEnumerable<KeyValuePair<string, T>>>
    where T : UnityEngine.Object {

    const string ASSET_PATH = "Assets/Bundles/src";

    #region events

    /// <summary>
    /// Вызывается когда процесс извлечения был отменен.
    /// </summary>
    public event Action<IFuture<IEnumerable<KeyValuePair<string, T>>>> Cancelled = delegate { };

    /// <summary>
    /// Вызывается когда процесс извлечения был завершен.
    /// </summary>
    public event Action<IFuture<IEnumerable<KeyValuePair<string, T>>>> Completed = delegate { };

    #endregion

    public EditorAssetsFuture(
      string bundlePath,
      IEnumerable<string> resourceNames,
      DefaultMonoBehaviour coroutineHolder) {
      coroutineHolder.StartCoroutine(LoadAssets(bundlePath, resourceNames));
    }

    #region IFuture

    public bool IsCancelled { get; private set; }

    public bool IsCompleted { get; private set; }

    public IEnumerable<KeyValuePair<string, T>> Result { get; private set; }

    #endregion

    #region private

    /// <summary>
    /// Загружает ассеты из локальной папки бандла.
    /// </summary>
    /// <param name="bundlePath">Путь к папке бандла относительно папки с исходниками.</param>
    /// <param name="resourceNames">Имена ассетов, которые нужно загрузить.</param>
    /// <returns>Корутина.</returns>
    IEnumerator LoadAssets(
      string bundlePath,
      IEnumerable<string> resourceNames) {

      var result = new Dictionary<string, T>();

      foreach (var resourceName in resourceNames) {

        var fullPath = string.Format("{0}/{1}/{2}", ASSET_PATH, bundlePath, resourceName);

#if UNITY_EDITOR
        var asset = UnityEditor.AssetDatabase.LoadAssetAtPath<T>(fullPath);
#else
        T asset = null;
#endif

        if (asset == null) {
          UnityEngine.Debug.LogError(string.Format(
            "Failed to load local asset at path: {0}", fullPath));
          IsCancelled = true;
          Cancelled(this);
          yield break;
        }

        result.Add(resourceName, asset);

        yield return new WaitForFixedUpdate();
      }

      Result = result;
      IsCompleted = true;
      Completed(this);
    }

    #endregion

  }

}
