/*
 * Wraps a cloth definition and rejects a null definition at construction with
 * ArgumentNullException.
 */
using System;

namespace Services.Inventory
{
    public sealed class ClothBlueprint
    {
        public ClothBlueprint(global::Skinning.Clothes.ClothDefinition definition)
        {
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));

            Definition = definition;
        }

        public global::Skinning.Clothes.ClothDefinition Definition { get; private set; }
    }
}
