/*
 * Looks up orientation-specific data for a skin part. The dictionary is keyed by the part's
 * composite bundle name, and the first entry whose pattern_id equals patternName is taken. Each of
 * that entry's orientations is wrapped as a SkinPartOrientationDefinition, and the one matching
 * the orientation fixed at construction is selected. ExtractSlots and ExtractModifications share
 * this lookup and differ only in which collection they return from the match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Network.Responses;
using Skinning;

namespace Services.Skinning
{
    public class OrientationDataExtractor
    {
        private readonly SkinPartOrientation _orientation;

        public OrientationDataExtractor(SkinPartOrientation orientation)
        {
            _orientation = orientation;
        }

        public IEnumerable<SlotDefinition> ExtractSlots(ISkinPartDefinition def, string patternName, Dictionary<string, List<OrientationDefinition>> dic)
        {
            return GetOrientationStuff(def, patternName, o => o.Slots, dic);
        }

        public IEnumerable<AttachmentKey> ExtractModifications(ISkinPartDefinition def, string patternName, Dictionary<string, List<OrientationDefinition>> dic)
        {
            return GetOrientationStuff(def, patternName, o => o.Modifications, dic);
        }

        private IEnumerable<T> GetOrientationStuff<T>(ISkinPartDefinition def, string patternName, Func<SkinPartOrientationDefinition, IEnumerable<T>> extractor, Dictionary<string, List<OrientationDefinition>> dic)
        {
            // A missing bundle key or a missing matching orientation gives null, but if the key is
            // present and no entry has the pattern_id, First throws InvalidOperationException.
            SkinPartOrientationDefinition resultOrientationDef = dic.ContainsKey(def.CompositeBundleName)
                ? dic[def.CompositeBundleName]
                    .First(x => x.pattern_id == patternName)
                    .orientations
                    .Select(x => new SkinPartOrientationDefinition(x))
                    .FirstOrDefault(x => x.Orientation == _orientation)
                : null;

            // A missing match returns an empty read-only list, so callers never receive null.
            return resultOrientationDef == null
                ? new List<T>().AsReadOnly()
                : extractor(resultOrientationDef);
        }
    }
}
