/*
 * Data shape for the patterns.json entries that Newtonsoft fills field by field. Each entry is a
 * pattern id with named rotations, and each rotation has up to three layers. GetRotationDefinition
 * turns one named rotation into a StaticObjectRotationDefinition, dropping layers that are absent
 * or empty.
 */
using System;
using System.Linq;
using Map.Objects.Static.Definitions;

[Serializable]
public class StaticobjectRotationsDefinition
{
    [Serializable]
    public sealed class Rotation
    {
        [Serializable]
        public sealed class Layers
        {
            [Serializable]
            public sealed class FlatLayer
            {
                /// <summary>
                /// Counts as empty with no name and zero x and y offsets; offset_z is ignored, so a
                /// layer with only a z offset is empty.
                /// </summary>
                public bool IsEmpty { get { return string.IsNullOrEmpty(name) && offset_x == 0 && offset_y == 0; } }
                public string name;
                public float offset_x;
                public float offset_y;
                public float offset_z;
            }

            public FlatLayer IsometricIntact;
            public FlatLayer cover;
            public FlatLayer floor;
        }
        
        public string name;
        public Layers layers;
    }
    
    public string pattern_id;
    public Rotation[] rotations;

    public StaticObjectRotationDefinition GetRotationDefinition(string name)
    {
        // Returns null when no rotation has the name; the definition future relies on that null to
        // choose the regular fallback.
        if (rotations.All(x => x.name != name))
        {
            return null;
        }

        // When names repeat, the first rotation with that name wins.
        var rotation = rotations.First(x => x.name == name);
        IsometricIntactLayerDefinition isoIntactLayer = null;
        FlatLayerDefinition frontLayer = null;
        FlatLayerDefinition backLayer = null;
        // cover becomes the front layer and floor the back layer, both without offset_z; only the
        // IsometricIntact layer keeps the z offset. Example: cover with an empty name and zero
        // offsets leaves frontLayer null.
        if (rotation.layers.cover != null && !rotation.layers.cover.IsEmpty)
        {
            var layer = rotation.layers.cover;
            frontLayer = new FlatLayerDefinition(layer.name, layer.offset_x, layer.offset_y);
        }   
        if (rotation.layers.floor != null && !rotation.layers.floor.IsEmpty)
        {
            var layer = rotation.layers.floor;
            backLayer = new FlatLayerDefinition(layer.name, layer.offset_x, layer.offset_y);
        }
        if (rotation.layers.IsometricIntact != null && !rotation.layers.IsometricIntact.IsEmpty)
        {
            var layer = rotation.layers.IsometricIntact;
            isoIntactLayer = new IsometricIntactLayerDefinition(layer.name, layer.offset_x, layer.offset_y, layer.offset_z);
        }
        return new StaticObjectRotationDefinition(isoIntactLayer, frontLayer, backLayer);
    }
}
