/*
 * Binds a cloth blueprint to the pattern chosen for it, with the pattern read through the
 * blueprint's definition. The pattern is set only in the constructor and must match a pattern id
 * in that definition.
 */
using System;
using System.Linq;
using Services.Inventory;
using Skinning;
using Skinning.BodyParts;

namespace Skinning.Clothes
{
    public class ClothModel : ILookupPart
    {
        private string _pattern;
        public event Action<ClothModel> PatternChanged = delegate { };

        public ClothModel(ClothBlueprint clothBlueprint, string pattern = null)
        {
            if (clothBlueprint == null)
            {
                throw new ArgumentNullException("ClothBlueprint");
            }
            if (clothBlueprint.Definition == null)
            {
                throw new ArgumentNullException("Definition");
            }

            ClothBlueprint = clothBlueprint;
            // A null or empty pattern falls back to the first pattern, so the definition must list
            // at least one.
            Pattern = String.IsNullOrEmpty(pattern) ? clothBlueprint.Definition.Patterns.First().Id : pattern;
        }

        public ISkinPartDefinition Definition => ClothBlueprint.Definition;
        public ClothBlueprint ClothBlueprint { get; private set; }
        public string Pattern
        {
            get => _pattern;
            private set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }
                if (value == _pattern)
                {
                    return;
                }

                // Rejects names missing from the definition, throwing with both the cloth id and
                // the pattern name in the message.
                var patternDef = Definition.Patterns.FirstOrDefault(p => p.Id == value);
                if (patternDef == null)
                {
                    throw new Exception($"Cloth '{Definition.Id}' has no pattern '{value}'");
                }
                _pattern = value;
                PatternChanged(this);
            }
        }
    }
}
