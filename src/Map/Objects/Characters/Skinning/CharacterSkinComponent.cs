/*
 * Keeps two Spine skeletons, one per facing, in step with the character's display data. After
 * injection it subscribes to the provider and applies the current data at once. Each change sets a
 * skin, resets the slots and then applies attachment toggles; null data returns both skeletons to
 * the "main" skin.
 */
using System.Linq;
using Services.Skinning;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Map.Objects.Characters.Skinning
{
    public sealed class CharacterSkinComponent : MonoBehaviour
    {
        [SerializeField]
        private SkeletonAnimation _nw;

        [SerializeField]
        private SkeletonAnimation _sw;

        [Inject]
        private ILookUpProvider _model;

        [Inject]
        private void OnPostInject()
        {
            _model.DisplayDataChanged += UpdateSkeletons;
            
            UpdateSkeletons(_model.DisplayData);
        }

        private void UpdateSkeletons(CharacterDisplayData displayData)
        {
            if (displayData == null)
            {
                ResetSkeleton(_nw.Skeleton);
                ResetSkeleton(_sw.Skeleton);
                return;
            }
            
            UpdateSkeleton(_nw.Skeleton, displayData.Nw);
            UpdateSkeleton(_sw.Skeleton, displayData.Sw);
        }

        private void ResetSkeleton(Skeleton skeleton)
        {
            skeleton.SetSkin("main");
            skeleton.SetSlotsToSetupPose();
        }

        private void UpdateSkeleton(Skeleton skeleton, SkeletonDisplayData displayData)
        {
            skeleton.SetSkin(displayData.Skin);
            // Slots are reset before the toggles are applied, so attachments from an earlier skin
            // or toggle set do not remain.
            skeleton.SetSlotsToSetupPose();

            foreach (AttachmentKey key in displayData.Toggles)
            {
                // Each toggle's slot name has to exist in the skeleton. The attachment is looked
                // up in the current skin by slot index and placeholder name.
                int slotIndex = skeleton.FindSlotIndex(key.SlotName);
                skeleton.Slots.ElementAt(slotIndex).Attachment = skeleton.Skin.GetAttachment(slotIndex, key.PlaceholderName);
            }
        }

        private void OnDestroy()
        {
            _model.DisplayDataChanged -= UpdateSkeletons;
        }
    }
}
