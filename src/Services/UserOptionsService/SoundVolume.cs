/*
 * Sound effects volume option, defaulting to 1, that applies each assigned value to whatever
 * layers the controller reports as NonMusicLayers.
 */
using Services.Sound;
using Zenject;

namespace Services.UserOptionsService
{
    public class SoundVolume : ALocalOption<float>
    {
        private readonly ISoundManagerVolumeController _soundManagerVolumeController;

        public SoundVolume(ISoundManagerVolumeController managerVolumeController)
        {
            _soundManagerVolumeController = managerVolumeController;
        }

        protected override void Apply(float value)
        {
            _soundManagerVolumeController.SetVolume(value, _soundManagerVolumeController.NonMusicLayers);
        }

        protected override float Default => 1;
    }
}
