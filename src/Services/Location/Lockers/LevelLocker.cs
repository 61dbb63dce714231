/*
 * Locks a location until the character's level reaches the value read from JSON. After injection
 * it listens for stats updates and raises Avoided whenever an update finds that level reached, so
 * Clear must be called to stop listening.
 */
using Map.Objects.Characters;
using Newtonsoft.Json;
using Zenject;

namespace Services.Location.Lockers
{
    public class LevelLocker : ALocationLocker
    {
        [Inject]
        private CharacterStateService _characterStateService;

        [JsonProperty("level")]
        private int _level;
        public override object[] MessageObjects
        {
            get
            {
                return new object[]
                {
                    _characterStateService.CharacterStatsModel.Level
                };
            }
        }
        public override object[] NoticeObjects
        {
            get
            {
                return new object[]
                {
                    _characterStateService.CharacterStatsModel.Level
                };
            }
        }

        public override bool IsAvaliable
        {
            // With a required level of 5, level 5 or above makes the location available.
            get { return _characterStateService.CharacterStatsModel.Level >= _level; }
        }

        /// <summary>
        /// Zenject calls this after the injected fields are set, so the stats model can be reached
        /// here.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            _characterStateService.CharacterStatsModel.CharacterDataUpdated +=CharacterStatsModelOnCharacterDataUpdated;
        }

        private void CharacterStatsModelOnCharacterDataUpdated(PlayerCharacterStatsModel playerCharacterStatsModel)
        {
            // Fires on every update while the level is reached, not only on the first crossing.
            if (_characterStateService.CharacterStatsModel.Level >= _level)
            {
                InvokeAvoidedEvent();
            }
        }

        public override void Clear()
        {
            _characterStateService.CharacterStatsModel.CharacterDataUpdated -= CharacterStatsModelOnCharacterDataUpdated;
        }
    }
}
