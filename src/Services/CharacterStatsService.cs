/*
 * Caches stats models of other characters by id and answers lookups, checking the current player's
 * own stats in CharacterStateService before the cache. Both AddCharacter overloads keep the first
 * model registered for an id and silently ignore later ones, so a newer state for a cached id does
 * not replace it.
 */
using System.Collections.Generic;
using Map.Objects.Characters;
using Services.Network.Responses;
using Zenject;

namespace Services
{
    public class CharacterStatsService
    {
        [Inject] private DiContainer _container;
        [Inject] private CharacterStateService _characterStateService;

        private readonly Dictionary<int, CharacterStatsModel> _characterStatsModels =
            new Dictionary<int, CharacterStatsModel>();

        public void AddCharacter(CharacterStatsModel characterStats)
        {
            if (_characterStatsModels.ContainsKey(characterStats.Id))
            {
                return;
            }

            _characterStatsModels.Add(characterStats.Id, characterStats);
        }

        public void AddCharacter(GetCharacterStateResponse.CharacterState characterState)
        {
            if (_characterStatsModels.ContainsKey(characterState.cid))
            {
                return;
            }

            _characterStatsModels.Add(characterState.cid, new CharacterStatsModel(characterState));
        }

        /// <summary>
        /// Returns null when the id is neither the current character's nor cached. For example,
        /// with CharacterId 5, id 5 returns the state service's model even if the cache also holds
        /// id 5.
        /// </summary>
        public CharacterStatsModel GetCharacterStats(int id)
        {
            if (_characterStateService.CharacterId == id)
            {
                return _characterStateService.CharacterStatsModel;
            }

            if (_characterStatsModels.ContainsKey(id))
            {
                return _characterStatsModels[id];
            }

            return null;
        }
    }
}
