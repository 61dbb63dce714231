/*
 * Pairs a cloth model with a colour pattern definition, both fixed at construction.
 */
namespace Ui.ColorSelector
{
    using Skinning.Clothes;

    public class ClothModelColorPattern
    {
        public ClothModelColorPattern(ClothModel clothModel, PatternDefinition colorPattern)
        {
            ClothModel = clothModel;
            ColorPattern = colorPattern;
        }

        public ClothModel ClothModel { get; private set; }
        public PatternDefinition ColorPattern { get; private set; }
    }
}
