using System;

namespace Services.Inventory
{
    /// <summary>
    /// Wraps a cloth definition; a null definition is rejected at construction.
    /// </summary>
    public sealed class ClothBlueprint
    {
        public ClothBlueprint(Skinning.Clothes.ClothDefinition definition)
        {
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));

            Definition = definition;
        }

        public Skinning.Clothes.ClothDefinition Definition { get; private set; }
    }
}
