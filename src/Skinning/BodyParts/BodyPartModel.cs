/*
 * Holds the pattern currently chosen for a body part and raises PatternChanged when it changes to
 * a different name.
 */
using System;
using System.Linq;

namespace Skinning.BodyParts
{
    public class BodyPartModel : ILookupPart
    {
        private string _pattern;
        public event Action<BodyPartModel> PatternChanged = delegate { };


        /// <summary>
        /// A null pattern name selects the definition's first pattern; the definition must have at
        /// least one pattern, or First throws.
        /// </summary>
        public BodyPartModel(BodyPartDefinition definition, string patternName = null)
        {
            if (definition == null)
                throw new ArgumentNullException("definition");

            Definition = definition;

            if (patternName == null)
                Pattern = Definition.Patterns.First().Id;
            else
                Pattern = patternName;
        }

        public string Pattern
        {
            get { return _pattern; }
            // Rejects null or empty names and ignores assigning the current name, so
            // PatternChanged fires only on a real change. The name is not checked against the
            // definition's patterns.
            set
            {
                if (String.IsNullOrEmpty(value))
                    throw new ArgumentException("value");

                if (value == _pattern)
                    return;

                _pattern = value;
                PatternChanged(this);
            }
        }

        public ISkinPartDefinition Definition { get; private set; }
    }
}
