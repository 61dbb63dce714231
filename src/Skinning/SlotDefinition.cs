/*
 * Holds one slot's name, placeholder and source, which are fixed once built.
 */
using System;

namespace Skinning
{
    public sealed class SlotDefinition
    {
        /// <summary>
        /// Placeholder and src must be non-empty, or an ArgumentException is thrown; slotName is
        /// not checked and may be null or empty.
        /// </summary>
        public SlotDefinition(string slotName, string placeholderName, string src)
        {
            if (string.IsNullOrEmpty(placeholderName))
            {
                throw new ArgumentException("placeholder should be a non-empty string");
            }
            if (string.IsNullOrEmpty(src))
            {
                throw new ArgumentException("url should be a non-empty string");
            }
            SlotName = slotName;
            PlaceholderName = placeholderName;
            Src = src;
        }

        public string SlotName { get; private set; }

        public string PlaceholderName { get; private set; }

        public string Src { get; private set; }
    }
}
