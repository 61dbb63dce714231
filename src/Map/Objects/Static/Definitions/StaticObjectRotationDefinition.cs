/*
 * Groups a static object's layers for one rotation. Any of them may be null: RenderDataFactory
 * builds parts only for the layers present, and FloorViewModel reads Floor.
 */
namespace Map.Objects.Static.Definitions
{
    public sealed class StaticObjectRotationDefinition
    {
        public StaticObjectRotationDefinition(IsometricIntactLayerDefinition isometricIntact, FlatLayerDefinition cover, FlatLayerDefinition floor)
        {
            IsometricIntact = isometricIntact;
            Cover = cover;
            Floor = floor;
        }

        public IsometricIntactLayerDefinition IsometricIntact { get; private set; }

        public FlatLayerDefinition Cover { get; private set; }

        public FlatLayerDefinition Floor { get; private set; }
    }
}
