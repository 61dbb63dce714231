/*
 * Describes the upright isometric sprite layer: a resource name, X and Y offsets measured in the
 * sprite's half-sizes, and a Z offset used as it is. An empty name is logged, not rejected.
 */
using UnityEngine;

namespace Map.Objects.Static.Definitions
{
    public sealed class IsometricIntactLayerDefinition
    {
        public IsometricIntactLayerDefinition(string resourceName, float offsetX, float offsetY, float offsetZ)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                Debug.LogError("empty image!!!");
            }
            ResourceName = resourceName;
            OffsetX = offsetX;
            OffsetY = offsetY;
            OffsetZ = offsetZ;
        }
        public string ResourceName { get; private set; }
        public float OffsetX { get; private set; }
        public float OffsetY { get; private set; }
        public float OffsetZ { get; private set; }
    }
}
