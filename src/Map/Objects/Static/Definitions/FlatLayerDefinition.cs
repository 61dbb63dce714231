/*
 * Describes one flat sprite layer by resource name and offset. RenderDataFactory multiplies the
 * offsets by the sprite's half-size, so an offset of 1 means one half-width or half-height. An
 * empty name is logged, not rejected.
 */
using UnityEngine;

namespace Map.Objects.Static.Definitions
{
    public sealed class FlatLayerDefinition
    {
        public FlatLayerDefinition(string resourceName, float offsetX, float offsetY)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                Debug.LogError("empty image!!!");
            }
            ResourceName = resourceName;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }
        public string ResourceName { get; private set; }
        public float OffsetX { get; private set; }
        public float OffsetY { get; private set; }
    }
}
