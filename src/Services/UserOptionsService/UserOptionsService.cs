/*
 * Facade over the sound volume, music volume and locale options. Init loads and applies all three.
 * Each property reads or assigns that option's Value, so setting a property applies the change and
 * saves it to PlayerPrefs at once.
 */
using JetBrains.Annotations;
using Zenject;

namespace Services.UserOptionsService
{
    [UsedImplicitly]
    public class UserOptionsService : IUserOptionsService
    {
        private readonly SoundVolume _soundVolume;
        private readonly MusicVolume _musicVolume;
        private readonly Localization _localization;

        [Inject]
        [UsedImplicitly]
        public UserOptionsService(MusicVolume musicVolume, Localization localization, SoundVolume soundVolume)
        {
            _soundVolume = soundVolume;
            _musicVolume = musicVolume;
            _localization = localization;
        }

        /// <summary>
        /// Must run before the properties are read, otherwise they return 0 and null rather than
        /// the stored or default settings.
        /// </summary>
        public void Init()
        {
            _soundVolume.Init();
            _musicVolume.Init();
            _localization.Init();
        }

        public float MusicVolume
        {
            get { return _musicVolume.Value; }
            set { _musicVolume.Value = value; }
        }

        public float SoundVolume
        {
            get { return _soundVolume.Value; }
            set { _soundVolume.Value = value; }
        }

        public string Localization
        {
            get { return _localization.Value; }
            set { _localization.Value = value; }
        }
    }
}
