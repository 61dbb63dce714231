/*
 * Pairs a body part model with a colour pattern definition; both are fixed at construction.
 */
namespace Ui.ColorSelector
{
    using Skinning.BodyParts;
    using Zenject;

    public class BodyPartModelColorPattern
    {
        public BodyPartModelColorPattern(BodyPartModel bodyPartModel, PatternDefinition colorPattern)
        {
            BodyPartModel = bodyPartModel;
            ColorPattern = colorPattern;
        }

        public BodyPartModel BodyPartModel { get; private set; }
        public PatternDefinition ColorPattern { get; private set; }
    }
}
