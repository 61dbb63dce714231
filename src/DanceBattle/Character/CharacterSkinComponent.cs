/*
 * Applies the look-up provider's display data to a pair of Spine skeletons, NW and SW, chosen by
 * the character's gender. Each time the display data changes, the matching pair is picked. Both
 * skeletons then get the new skin and slot toggles, or they are reset to the main skin when the
 * data is null. The subscription made after injection is removed in OnDestroy.
 */
using System.Linq;
using Services.Skinning;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace DanceBattle.Character
{
    public sealed class CharacterSkinComponent : MonoBehaviour
    {

        private SkeletonAnimation _nw;
        private SkeletonAnimation _sw;
        
        [SerializeField] private SkeletonAnimation _maleNW;
        [SerializeField] private SkeletonAnimation _maleSW;
        
        [SerializeField] private SkeletonAnimation _femaleNW;
        [SerializeField] private SkeletonAnimation _femaleSW;
        
        [Inject] private Map.Objects.Characters.ILookUpProvider _model;
        
        [Inject]
        private void OnPostInject()
        {
            _model.DisplayDataChanged += UpdateSkeletons;
        }
        /// <summary>
        /// Hides all four skeletons, then picks the pair for the current gender; only the SW one is
        /// shown again, while the NW one is still updated but stays hidden.
        /// </summary>
        private void SetGender()
        {
            _maleNW.gameObject.SetActive(false);;
            _maleSW.gameObject.SetActive(false);;
            _femaleNW.gameObject.SetActive(false);;
            _femaleSW.gameObject.SetActive(false);;

            if (_model.Gender == Map.Objects.Characters.CharacterGender.Male)
            {
                _nw = _maleNW;
                _sw = _maleSW;
            }
            else
            {
                _nw = _femaleNW;
                _sw = _femaleSW;
            }
            
            _sw.gameObject.SetActive(true);
        }

        private void UpdateSkeletons(CharacterDisplayData displayData)
        {
            SetGender();
            if (displayData == null)
            {
                ResetSkeleton(_nw.Skeleton);
                ResetSkeleton(_sw.Skeleton);
                return;
            }

            UpdateSkeleton(_nw.Skeleton, displayData.Nw);
            UpdateSkeleton(_sw.Skeleton, displayData.Sw);
        }

        private void ResetSkeleton(Spine.Skeleton skeleton)
        {
            skeleton.SetSkin("main");
            skeleton.SetSlotsToSetupPose();
        }
        
        /// <summary>
        /// Resetting slots to the setup pose after the skin change clears toggles left from earlier
        /// data before the new ones are applied; each toggle's slot name must exist in the
        /// skeleton, since the found index is used directly.
        /// </summary>
        private void UpdateSkeleton(Spine.Skeleton skeleton, SkeletonDisplayData displayData)
        {
            skeleton.SetSkin(displayData.Skin);
            skeleton.SetSlotsToSetupPose();
            foreach (var toggleData in displayData.Toggles)
            {
                var slotIndex = skeleton.FindSlotIndex(toggleData.SlotName);
                skeleton.Slots.ElementAt(slotIndex).Attachment =
                    skeleton.Skin.GetAttachment(slotIndex, toggleData.PlaceholderName);
            }
        }

        private void OnDestroy()
        {
            _model.DisplayDataChanged -= UpdateSkeletons;
        }

        public class Factory : PlaceholderFactory<CharacterSkinComponent>
        {
        
        }
        
        
        
    }
}
