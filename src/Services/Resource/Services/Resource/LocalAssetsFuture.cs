/*
 * Loads every named asset synchronously in the constructor from Unity's Resources under
 * "Preloaded/<bundlePath>/<name without extension>", so the future is already completed or
 * cancelled once built. Events raised there reach no handler, since none can be attached before
 * construction returns; callers read IsCompleted and IsCancelled instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utils;

namespace Services.Resource.Services.Resource
{
    internal class LocalAssetsFuture<T> : IFuture<IEnumerable<KeyValuePair<string, T>>>
        where T : UnityEngine.Object
    {
        public bool IsCancelled { get; private set; }
        public bool IsCompleted { get; private set; }
        public IEnumerable<KeyValuePair<string, T>> Result { get; private set; }
        private const string Path = "Preloaded";

        public LocalAssetsFuture(string bundlePath, IEnumerable<string> resourceNames)
        {
            var result = new Dictionary<string, T>();

            foreach (var resourceName in resourceNames)
            {
                // "ui" with "icon.png" gives "Preloaded/ui/icon".
                var fullPath = string.Format("{0}/{1}/{2}", Path, bundlePath, System.IO.Path.GetFileNameWithoutExtension(resourceName));

                var asset = UnityEngine.Resources.Load<T>(fullPath);
                if (asset == null)
                {
                    UnityEngine.Debug.LogError(string.Format("Failed to load local asset at path: {0}", fullPath));
                    // Stops at the first missing asset; assets loaded before it are discarded and
                    // Result stays null.
                    IsCancelled = true;
                    Cancelled?.Invoke(this);
                    return;
                }

                result.Add(resourceName, asset);
            }

            Result = result;
            IsCompleted = true;
            Completed?.Invoke(this);
        }

        public event Action<IFuture<IEnumerable<KeyValuePair<string, T>>>> Cancelled;
        public event Action<IFuture<IEnumerable<KeyValuePair<string, T>>>> Completed;
    }
}
