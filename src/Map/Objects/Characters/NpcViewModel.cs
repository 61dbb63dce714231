/*
 * View model for a non-player character. After injection it looks up its NPC definition by BaseId
 * and takes its initial Direction from the definition's spawn rotation. Its idle animations come
 * from the definition state whose Id equals State.
 */
using System.Collections.Generic;
using System.Linq;
using Services.CharactersInteractions;
using Services.Definitions;
using UnityEngine;
using Zenject;

namespace Map.Objects.Characters
{
    public class NpcViewModel : ACharacterViewModel
    {
        private Npc.NpcDefinition _npcDefinition;
        [Inject] private DefinitionService _definitionService;

        public NpcViewModel(int id, CharacterGender characterGender, string baseId, string state) : base(id,
            characterGender)
        {
            BaseId = baseId;
            State = state;
        }

        public string BaseId { get; private set; }

        public string State { get; private set; }

        /// <summary>
        /// Valid only after OnPostInject has loaded _npcDefinition. First throws if no state's Id
        /// matches State.
        /// </summary>
        public override IEnumerable<string> IdleAnimations =>
            _npcDefinition.States.First(it => it.Id == State).IdleAnimations;

        protected override void OnPostInject()
        {
            base.OnPostInject();
            _npcDefinition = _definitionService.GetNpc(BaseId);
            Direction = _npcDefinition.SpawnData.Rotation;
        }

        /// <summary>
        /// Empty override: this class adds no subscriptions of its own.
        /// </summary>
        protected override void OnDestroy()
        {
        }

        public override void AnimationComplete()
        {
        }
    }
}
