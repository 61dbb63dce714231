/*
 * Loads an asset bundle from a local file path inside a coroutine that the constructor starts,
 * then reports the outcome through IsCompleted or IsCancelled and the matching event.
 * StartCoroutine runs the body at once up to its first yield, and LoadBundle reaches its only
 * yield after setting the flags and firing the event. So the outcome is already set when the
 * constructor returns, and a caller can read it from the flags.
 */
using System;
using System.Collections;
using UnityEngine;
using Utils;

namespace Services.Resource {
  /// <summary>
  /// Загрузка бандла из файла.
  /// </summary>
  internal class LoadBundleFromFileFuture : IFuture<AssetBundle> {

    #region events

    /// <summary>
    /// Вызывается когда процесс загрузки был завершен.
    /// </summary>
    public event Action<IFuture<AssetBundle>> Completed = delegate { };

    /// <summary>
    /// Вызывается когда процесс загрузки был отменен.
    /// </summary>
    public event Action<IFuture<AssetBundle>> Cancelled = delegate { };

    #endregion

    public LoadBundleFromFileFuture(
      string fileName,
      DefaultMonoBehaviour coroutineHolder) {
      coroutineHolder.StartCoroutine(LoadBundle(fileName));
    }

    #region IFuture

    public bool IsCompleted { get; private set; }

    public bool IsCancelled { get; private set; }

    public AssetBundle Result { get; private set; }

    #endregion

    #region private

    IEnumerator LoadBundle(string fileName) {

      var bundle = AssetBundle.LoadFromFile(fileName);

      // A null bundle means the file could not be loaded as a bundle; Result then stays null and
      // only the cancellation path runs.
      if (bundle == null) {
        Debug.LogError(string.Format(
          "Got an empty asset bundle from {0}", fileName));
        IsCancelled = true;
        Cancelled(this);
      }
      else {
        Result = bundle;
        IsCompleted = true;
        Completed(this);
      }
      // This yield makes the method an iterator that StartCoroutine can accept.
      yield break;
    }

    #endregion

  }
}
