/*
 * Locks a location until the character's charisma reaches a threshold read from JSON. After
 * injection it listens for stats updates and raises Avoided whenever an update finds the threshold
 * met, so Clear must be called to stop listening.
 */
using Map.Objects.Characters;
using Newtonsoft.Json;
using Zenject;

namespace Services.Location.Lockers
{
    class CharismaLocker : ALocationLocker
    {
        [Inject]
        private CharacterStateService _characterStateService;

        [JsonProperty("charisma")]
        private int _charisma;

        public override object[] NoticeObjects
        {
            get
            {
                return new object[]
                {
                    _characterStateService.CharacterStatsModel.Charisma
                };
            }
        }
        public override object[] MessageObjects
        {
            get
            {
                return new object[]
                {
                    _characterStateService.CharacterStatsModel.Charisma
                };
            }
        }

        public override bool IsAvaliable
        {
            // With a threshold of 10, charisma of 10 or more makes the location available.
            get { return _characterStateService.CharacterStatsModel.Charisma >= _charisma; }
        }

        /// <summary>
        /// Zenject calls this after the injected fields are set, so the stats model can be reached
        /// here.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            _characterStateService.CharacterStatsModel.CharacterDataUpdated += CharacterStatsModelOnCharacterDataUpdated;
        }

        private void CharacterStatsModelOnCharacterDataUpdated(PlayerCharacterStatsModel playerCharacterStatsModel)
        {
            // Fires on every update while the threshold is met, not only on the first crossing.
            if (_characterStateService.CharacterStatsModel.Charisma >= _charisma)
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
