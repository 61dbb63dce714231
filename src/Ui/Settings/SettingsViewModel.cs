/*
 * View model for the settings window that mostly passes values through to services: Facebook login
 * state, stored user options, live volume control, and the UI manager for the FAQ window.
 * OnPostInject builds the language dictionary from the supported locales. It also subscribes to
 * locale switches and raises each one again as SelectedLanguageChanged. Saved volumes and language
 * go to the user options service, while current volumes only change sound layers.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Language;
using UnityEngine;
using Zenject;
using Zenject.Internal;
using Services.Localization;
using Services.Social.Facebook;
using Services.Sound;
using Services.UserOptionsService;
using Ui.FAQ;

namespace Ui.Settings
{
    public class SettingsViewModel : AViewModel
    {
        [Inject]
        private FacebookService _facebookService;

        [Inject]
        private ILocalizationService _localizationService;

        [Inject]
        private IUserOptionsService _userOptionsService;

        [Inject]
        private ISoundManagerVolumeController _soundManagerVolumeController;

        [Inject]
        private ISoundManager _soundManager;

        [Inject]
        private UiManager _uiManager;

        public event Action SettingsChanged = () => { };

        public event Action SelectedLanguageChanged = () => { };

        public event Action<bool> FacebookStatusChanged = loggedIn => { };

        #region -- View

        /// <summary>
        /// Reading asks the Facebook service; writing true starts a login with
        /// FacebookStatusChanged as its callback, and writing false logs out.
        /// </summary>
        public bool FaceBookEnabled
        {
            get { return _facebookService.IsLogedIn(); }
            set
            {
                if (value)
                {
                    // Passing the event from inside the class passes its current delegate, so only
                    // handlers subscribed at this moment receive the login result.
                    _facebookService.Login(FacebookStatusChanged);
                }
                else
                {
                    _facebookService.Logout();
                }
            }
        }

        /// <summary>
        /// Plain in-memory flags that no service reads or writes here.
        /// </summary>
        public bool GooglePlayEnabled { get; set; }

        public bool AnimationsEnabled { get; set; }

        public Dictionary<string, LanguageViewModel> Languages { get; private set; }

        public string SelectedLanguage
        {
            get { return _userOptionsService.Localization; }
            set { _userOptionsService.Localization = value; }
        }

        public float SavedMusicVolume
        {
            get { return _userOptionsService.MusicVolume; }
            set { _userOptionsService.MusicVolume = value; }
        }

        public float SavedSoundVolume
        {
            get { return _userOptionsService.SoundVolume; }
            set
            {
                _userOptionsService.SoundVolume = value;
                // Every assignment also plays a test sound on the Ui layer.
                _soundManager.Play(SoundType.Ui, "test", "Ui");
            }

        }

        public string CurrentLocaleName
        {
            get { return _localizationService.GetLocaleName(_localizationService.CurrentLocale); }
        }

        public float CurrentMusicVolume
        {
            // Affects only the BackgroundMusic layer, while CurrentSoundVolume covers the layers
            // the controller lists as non-music.
            set { _soundManagerVolumeController.SetVolume(value, new []{ "BackgroundMusic" }); }
        }

        public float CurrentSoundVolume
        {
            set { _soundManagerVolumeController.SetVolume(value, _soundManagerVolumeController.NonMusicLayers); }
        }
        #endregion

        protected override void OnPostInject()
        {
            Languages = new Dictionary<string, LanguageViewModel>();

            foreach (var supportedLocale in _localizationService.SupportedLocales)
            {
                // Dictionary.Add throws ArgumentException if SupportedLocales repeats a locale.
                Languages.Add(supportedLocale, new LanguageViewModel(supportedLocale));
            }
            _localizationService.LocaleSwitched += OnLocaleSwitched;            
        }

        protected override void OnBeforeViewClosed()
        {
        }

        private void OnLocaleSwitched(string obj)
        {
            // The switched locale argument is ignored; listeners read SelectedLanguage again
            // instead.
            SelectedLanguageChanged();
        }

        public void ShowFAQWindow()
        {
            // Opens the FAQ window in CloseOther mode with null options.
            _uiManager.ShowWindow<FAQView>(UiManager.ShowWindowMode.CloseOther, null);
        }
    }
}
