/*
 * Builds a read-only skin part orientation from a network response entry. The name becomes an enum
 * value, each slot entry becomes a SlotDefinition, and each toggle entry becomes an AttachmentKey.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Services.Network.Responses;
using Services.Skinning;

namespace Skinning
{
    public sealed class SkinPartOrientationDefinition
    {
        /// <summary>
        /// Orientation is parsed first, so an unknown name throws before any slot is built. A slot
        /// with an empty placeholder or src throws from SlotDefinition.
        /// </summary>
        public SkinPartOrientationDefinition(OrientationDefinition.Orientation data)
        {
            Orientation = ParseOrientation(data.name);
            Slots = data.slots.Select(slot => new SlotDefinition(slot.slot, slot.placeholder, slot.src)).ToList().AsReadOnly();
            Modifications = data.toggle.Select(x => new AttachmentKey(x.slot, x.placeholder)).ToList().AsReadOnly();
        }

        public SkinPartOrientation Orientation { get; private set; }
        public ReadOnlyCollection<SlotDefinition> Slots { get; private set; }
        public ReadOnlyCollection<AttachmentKey> Modifications { get; private set; }

        private SkinPartOrientation ParseOrientation(string data)
        {
            switch (data)
            {
                case "nw":
                    return SkinPartOrientation.NW;
                case "sw":
                    return SkinPartOrientation.SW;
                default:
                    throw new Exception($"Unsupported skin part orientation '{data}'");
            }
        }
    }
}
