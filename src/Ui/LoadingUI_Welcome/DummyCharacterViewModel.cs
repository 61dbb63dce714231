/*
 * Character view model with no network or interaction behaviour. The caller dresses it through
 * ApplyLookUp, and it uses the same seven idle animation names as player characters. OnDestroy and
 * AnimationComplete do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Services.Definitions;
using Services.Network.Responses;
using Skinning.BodyParts;
using Skinning.Clothes;
using Zenject;

namespace Ui.LoadingUI_Welcome
{
    public class DummyCharacterViewModel : ACharacterViewModel
    {
        [Inject] private DefinitionService _definitionService;
        private readonly IEnumerable<string> _idleAnimations = new List<string>
        {
            "idle_shake_the_dust",
            "idle_shifted_pose_1",
            "idle_shifted_pose_2",
            "idle_touch_face",
            "idle_view_phone",
            "idle_consult_a_watch",
            "idle_browse_shoes"
        };

        public override IEnumerable<string> IdleAnimations => _idleAnimations;

        public DummyCharacterViewModel(int id, CharacterGender characterGender) : base(id, characterGender)
        {
        }

        protected override void OnDestroy()
        {
        }

        /// <summary>
        /// Replaces all clothes and body parts. Each part's item_id is resolved through the
        /// definition service and its pattern_id is carried over. Injection must have run first,
        /// and because Select is lazy, definitions are resolved while ReplaceAll enumerates.
        /// </summary>
        public void ApplyLookUp(IEnumerable<GetCharacterStateResponse.CharacterLookPartState> clothes,
            IEnumerable<GetCharacterStateResponse.CharacterLookPartState> bodyParts)
        {
            Clothes.ReplaceAll(clothes.Select(it =>
                new ClothModel(
                    new Services.Inventory.ClothBlueprint(_definitionService.GetCloth(it.item_id)), it.pattern_id)));
            Body.ReplaceAll(bodyParts.Select(it =>
                new BodyPartModel(_definitionService.GetBodyPart(it.item_id), it.pattern_id)));
        }

        public override void AnimationComplete()
        {
        }
    }
}
