/*
 * Music volume option, defaulting to 1, that applies each assigned value to the "BackgroundMusic"
 * and "BackgroundTail" layers through two separate SetVolume calls.
 */
using Services.Sound;
using Zenject;

namespace Services.UserOptionsService
{
    public class MusicVolume : ALocalOption<float>
    {
        private readonly ISoundManagerVolumeController _soundManagerVolumeController;

        [Inject]
        public MusicVolume(ISoundManagerVolumeController soundManagerVolumeController)
        {
            _soundManagerVolumeController = soundManagerVolumeController;
        }

        /// <summary>
        /// Used only when no value has been stored yet.
        /// </summary>
        protected override float Default => 1;

        protected override void Apply(float value)
        {
            _soundManagerVolumeController.SetVolume(value, new string[] {"BackgroundMusic"});
            _soundManagerVolumeController.SetVolume(value, new string[] { "BackgroundTail" });
        }
    }
}
