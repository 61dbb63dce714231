/*
 * Shares one "Sprites/Default" material per sprite future and counts how many holders use it.
 * GetMaterial returns the cached material or creates a new one; the texture is set at once if the
 * sprite is ready, and otherwise when the future completes. Release decrements the count and
 * destroys the material when the count reaches zero. Each GetMaterial call must be matched by one
 * Release.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public class MaterialProvider
    {
        public class MaterialData
        {
            public Material Material;
            public int RefsCount;
        }
        
        /// <summary>
        /// The cache is keyed by the future object itself, so two different futures for the same
        /// sprite each get their own material.
        /// </summary>
        private readonly Dictionary<IFuture<Sprite>, MaterialData> _materials = new Dictionary<IFuture<Sprite>, MaterialData>();
        
        public Material GetMaterial(IFuture<Sprite> spriteFuture)
        {
            MaterialData materialData;
            if (_materials.TryGetValue(spriteFuture, out materialData))
            {
                // Example: two GetMaterial calls give a count of 2; the first Release leaves 1 and
                // keeps the material, and the second destroys it.
                materialData.RefsCount += 1;
                return materialData.Material;
            }

            materialData = new MaterialData {Material = new Material(Shader.Find("Sprites/Default")), RefsCount = 1};
            if (spriteFuture.IsCompleted)
            {
                materialData.Material.mainTexture = spriteFuture.Result.texture;
            }
            else
            {
                // Handlers are attached only for pending futures; a completed future has its
                // texture applied above.
                spriteFuture.Cancelled += SpriteFutureOnCancelled;
                spriteFuture.Completed += SpriteFutureOnCompleted;
            }

            _materials.Add(spriteFuture, materialData);

            return materialData.Material;
        }

        private void SpriteFutureOnCompleted(IFuture<Sprite> spriteFuture)
        {
            // Detaches both handlers so each future updates its material only once.
            spriteFuture.Cancelled -= SpriteFutureOnCancelled;
            spriteFuture.Completed -= SpriteFutureOnCompleted;

            _materials[spriteFuture].Material.mainTexture = spriteFuture.Result.texture;
        }

        private void SpriteFutureOnCancelled(IFuture<Sprite> spriteFuture)
        {
            spriteFuture.Cancelled -= SpriteFutureOnCancelled;
            spriteFuture.Completed -= SpriteFutureOnCompleted;
        }

        public void Release(IFuture<Sprite> spriteFuture)
        {
            // The indexer throws KeyNotFoundException for a future that was never obtained or has
            // already been released down to zero.
            MaterialData materialData = _materials[spriteFuture];
            materialData.RefsCount -= 1;
            if (materialData.RefsCount == 0)
            {
                spriteFuture.Cancelled -= SpriteFutureOnCancelled;
                spriteFuture.Completed -= SpriteFutureOnCompleted;
                // The Material object is destroyed and dropped from the cache.
                UnityEngine.Object.Destroy(materialData.Material);
                _materials.Remove(spriteFuture);
            }
        }
    }
}
