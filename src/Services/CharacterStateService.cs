/*
 * Holds the current player's character id, view model and stats model, which InitCharacter sets
 * together. Dispose unsubscribes both models, so InitCharacter has to run before it.
 */
using System;
using Map.Objects.Characters;

namespace Services
{
    public class CharacterStateService : IDisposable
    {
        public int CharacterId { get; private set; }
        public MyPlayerCharacterViewModel MyCharacterViewModel { get; private set; }
        public PlayerCharacterStatsModel CharacterStatsModel { get; private set; }
        public bool Renamed { get; set; }

        /// <summary>
        /// Replaces all three values at once and does not unsubscribe models from an earlier call.
        /// </summary>
        public void InitCharacter(
            int characterId,
            MyPlayerCharacterViewModel playerCharacterViewModel,
            PlayerCharacterStatsModel characterStatsModel)
        {
            CharacterId = characterId;
            MyCharacterViewModel = playerCharacterViewModel;
            CharacterStatsModel = characterStatsModel;
        }

        public void Dispose()
        {
            MyCharacterViewModel.Unsubscribe();
            CharacterStatsModel.Unsubscribe();
        }
    }
}
