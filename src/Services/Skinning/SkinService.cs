/*
 * Builds skin parameters for characters of either gender in two skeleton orientations, NW and SW.
 * The constructor fills two dictionaries under the same four gender and orientation keys: one of
 * map generators and one of skin factories. Each factory wraps skeleton data loaded from Resources
 * with the skin name "main". GetDisplayData gives a future one callback per orientation. Once the
 * orientation dictionary is available, each callback builds the skin map, toggles and factory for
 * its key.
 */
using System.Collections.Generic;
using Map.Objects.Characters;
using Skinning;
using Skinning.BodyParts;
using Spine.Unity;
using UnityEngine;
using Utils;
using Zenject;

namespace Services.Skinning
{
    public class SkinService
    {
        /// <summary>
        /// This is field injection, so the value is set after the constructor runs. The constructor
        /// does not touch it.
        /// </summary>
        [Inject] private Resource.ResourcesService _resources;

        private readonly Dictionary<SkeletonKey, SkinMapGenerator> _generators;
        private readonly Dictionary<SkeletonKey, SkinFactory> _factories;
        
        public SkinService()
        {
            var maleNwKey = new SkeletonKey(CharacterGender.Male, SkeletonOrientation.Nw);
            var maleSwKey = new SkeletonKey(CharacterGender.Male, SkeletonOrientation.Sw);
            var femaleNwKey = new SkeletonKey(CharacterGender.Female, SkeletonOrientation.Nw);
            var femaleSwKey = new SkeletonKey(CharacterGender.Female, SkeletonOrientation.Sw);

            _generators = new Dictionary<SkeletonKey, SkinMapGenerator>();
            _factories = new Dictionary<SkeletonKey, SkinFactory>();

            // Only two extractors exist, one per orientation, and they are shared by both genders.
            var manOrientationNwExtractor = new OrientationDataExtractor(SkinPartOrientation.NW);
            var manOrientationSwExtractor = new OrientationDataExtractor(SkinPartOrientation.SW);

            //generators
            _generators[maleNwKey] = new SkinMapGenerator(manOrientationNwExtractor);
            _generators[maleSwKey] = new SkinMapGenerator(manOrientationSwExtractor);
            // Female generators reuse the same extractor instances as the male ones, so the
            // genders differ only in their factories.
            _generators[femaleNwKey] = new SkinMapGenerator(manOrientationNwExtractor);
            _generators[femaleSwKey] = new SkinMapGenerator(manOrientationSwExtractor);
            
            //factories
            _factories[maleNwKey] = new SkinFactory(Resources.Load<SkeletonDataAsset>("Skeletons/man_nw/skeleton_man_NW_SkeletonData").GetSkeletonData(false), "main");
            _factories[maleSwKey] = new SkinFactory(Resources.Load<SkeletonDataAsset>("Skeletons/man_sw/skeleton_man_SW_SkeletonData").GetSkeletonData(false), "main");
            _factories[femaleNwKey] = new SkinFactory(Resources.Load<SkeletonDataAsset>("Skeletons/girl_nw/skeleton_woman_NW_SkeletonData").GetSkeletonData(false), "main");
            _factories[femaleSwKey] = new SkinFactory(Resources.Load<SkeletonDataAsset>("Skeletons/girl_sw/skeleton_woman_SW_SkeletonData").GetSkeletonData(false), "main");
        }
        

        public CharacterDisplayDataFuture GetDisplayData(CharacterGender gender, IEnumerable<ILookupPart> lookupParts)
        {
            // Each lambda captures gender and lookupParts and fixes its orientation. The
            // dictionary argument is supplied later by the future, so GenerateParams runs only
            // when that future calls back.
            return new CharacterDisplayDataFuture(_resources, new SkinBuildParamsSetFuture(_resources, lookupParts, dic => GenerateParams(new SkeletonKey(gender, SkeletonOrientation.Nw), lookupParts, dic), dic => GenerateParams(new SkeletonKey(gender, SkeletonOrientation.Sw), lookupParts, dic)));
        }

        /// <summary>
        /// The key must be one of the four registered in the constructor. The dictionary indexers
        /// throw KeyNotFoundException for any other key.
        /// </summary>
        private CharacterDisplayDataFuture.SkinBuildParams GenerateParams(SkeletonKey key, IEnumerable<ILookupPart> lookupParts, Dictionary<string, List<Network.Responses.OrientationDefinition>> dic)
        {
            var skinMap = _generators[key].GenerateSkinMap(lookupParts, dic);
            // The skin map above is already a dictionary, while the toggles stay a lazy sequence
            // that is evaluated when consumed.
            var skinToggles = _generators[key].GenerateToggles(lookupParts, dic);
            
            var skinFactory = _factories[key];

            return new CharacterDisplayDataFuture.SkinBuildParams(skinMap, skinToggles, skinFactory);
        }
    }
}
