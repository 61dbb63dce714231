/*
 * Turns a character's body parts into a lookup from skeleton attachment (slot plus placeholder) to
 * skin asset (bundle plus source), and into a list of attachment toggles, all through one
 * orientation extractor. For each part, the extractor picks slot definitions from the part's
 * definition and pattern, matched against the orientation dictionary. Each slot then becomes a
 * pair whose asset bundle is that part's composite bundle name.
 */
using System.Collections.Generic;
using Skinning;
using Skinning.BodyParts;
using System.Linq;

namespace Services.Skinning
{
    public class SkinMapGenerator
    {
        private readonly OrientationDataExtractor _extractor;

        public SkinMapGenerator(OrientationDataExtractor extractor)
        {
            _extractor = extractor;
        }

        public IEnumerable<KeyValuePair<AttachmentKey, SkinAssetKey>> GenerateSkinMap(IEnumerable<ILookupPart> lookupParts, Dictionary<string, List<Network.Responses.OrientationDefinition>> dic)
        {
            var pairs = GenerateBodyMap(lookupParts, dic);
            // Materializing here runs the extraction once. If two parts yield the same attachment
            // key, ToDictionary throws, so each slot and placeholder pair must come from only one
            // part.
            var map = pairs.ToDictionary(pair => pair.Key, pair => pair.Value);
            return map;
        }

        public IEnumerable<AttachmentKey> GenerateToggles(IEnumerable<ILookupPart> lookupParts, Dictionary<string, List<Network.Responses.OrientationDefinition>> dic)
        {
            // The result is lazy: the extractor runs again every time the returned sequence is
            // enumerated.
            return lookupParts.SelectMany(limb => _extractor.ExtractModifications(limb.Definition, limb.Pattern, dic));
        }

        private IEnumerable<KeyValuePair<AttachmentKey, SkinAssetKey>> GenerateBodyMap(IEnumerable<ILookupPart> lookupParts, Dictionary<string, List<Network.Responses.OrientationDefinition>> dic)
        {
            return lookupParts.SelectMany(limb =>
            {
                // Every slot produced by this part is taken from this one bundle.
                var bundleName = limb.Definition.CompositeBundleName;
                var slots = _extractor.ExtractSlots(limb.Definition, limb.Pattern, dic);
                return GenerateMapForSlots(slots, bundleName);
            });
        }

        private IEnumerable<KeyValuePair<AttachmentKey, SkinAssetKey>> GenerateMapForSlots(IEnumerable<SlotDefinition> slots, string bundleName)
        {
            return slots.Select(def =>
            {
                // The slot and placeholder pair identifies the attachment to replace, and the
                // slot's source names the asset inside the part's bundle.
                var attachmentKey = new AttachmentKey(def.SlotName, def.PlaceholderName);
                var skinAssetKey = new SkinAssetKey(bundleName, def.Src);

                return new KeyValuePair<AttachmentKey, SkinAssetKey>(attachmentKey, skinAssetKey);
            });
        }
    }
}
