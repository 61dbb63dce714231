/*
 * View model for another player's character, driven only by multiplayer events. A move event
 * carrying this Id sets the target position, which the base walking logic then follows. A look
 * change event for this Id replaces all clothes and body parts with models built from definitions.
 * Both handlers are added before base.OnPostInject and removed in OnDestroy before base.OnDestroy.
 */
using System.Linq;
using Services.Network.Responses;
using UnityEngine;
using Zenject;
using MultiplayerService = Services.Network.Responses.MultiplayerService;

namespace Map.Objects.Characters
{
    using ClothModel = global::Skinning.Clothes.ClothModel;
    using BodyPartModel = global::Skinning.BodyParts.BodyPartModel;

    public class OthersPlayerCharacterViewModel : PlayerCharacterViewModel
    {
        [Inject] private Services.Network.MultiplayerService _multiplayer;
        [Inject] private Services.Definitions.DefinitionService _definitionService;

        public OthersPlayerCharacterViewModel(int id, CharacterGender characterGender) : base(id, characterGender)
        {
        }

        protected override void OnPostInject()
        {
            _multiplayer.CharacterMoved += OnCharacterMoved;
            // Registered under this character's Id, so OnLookupChanged is tied to this character's
            // look updates.
            _multiplayer.CharacterLookupChangedMapper.Subscribe(Id, OnLookupChanged);
            base.OnPostInject();
        }

        private void OnLookupChanged(GetCharacterStateResponse.CharacterState characterState)
        {
            // Each worn item becomes a ClothModel from its cloth definition and pattern_id. Each
            // body item likewise becomes a BodyPartModel, and the previous sets are fully
            // replaced.
            Clothes.ReplaceAll(characterState.wear_items.Select(item => new ClothModel(
                new Services.Inventory.ClothBlueprint(_definitionService.GetCloth(item.item_id)), item.pattern_id)));
            Body.ReplaceAll(characterState.body_items.Select(item =>
                new BodyPartModel(_definitionService.GetBodyPart(item.item_id), item.pattern_id)));
        }

        private void OnCharacterMoved(MultiplayerService.CharacterMapMoveEventData characterMapMoveEventData)
        {
            // Every instance subscribes to the same CharacterMoved event, so moves of other
            // characters are dropped here.
            if (characterMapMoveEventData.CharacterId != Id)
            {
                return;
            }

            SetTargetPosition(characterMapMoveEventData.Position.x, characterMapMoveEventData.Position.y);
        }

        protected override void OnDestroy()
        {
            _multiplayer.CharacterMoved -= OnCharacterMoved;
            _multiplayer.CharacterLookupChangedMapper.Unsubscribe(Id, OnLookupChanged);
            base.OnDestroy();
        }
    }
}
