/*
 * Settings window with social and animation toggles, music and sound sliders, and a language list.
 * OnViewModelReady subscribes to view model events and copies each stored setting into its
 * control. It also runs the matching handler so toggle visuals match, creates entries for three
 * locale codes, marks the selected one, and loads saved volumes into the sliders. The slider
 * handlers keep live volume, set while dragging, apart from saved volume, set when the drag
 * completes. OnBeforeClose removes every subscription made here, including those on language
 * entries.
 */
using System.Collections.Generic;
using DG.Tweening;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Language;
using UnityEngine;
using UnityEngine.UI;
using Services.UserOptionsService;
using Services.Localization;
using Ui.Utils;

namespace Ui.Settings
{
    [ViewDefinition("Ui/Windows/Settings", "settings")]
    public class SettingsView : AView<SettingsViewModel>, IClosable
    {
        /// <summary>
        /// Anchored X of the toggle when off and when on, and the slide duration in seconds.
        /// </summary>
        private const int TOGGLE_OFF_POSITION = 30;
        private const int TOGGLE_ON_POSITION = 130;
        private const float TOGGLE_SWAP_SPEED = 0.1f;

        [SerializeField]
        private Text _captionText;

        [SerializeField]
        private Toggle _faceBookToggle;
        [SerializeField]
        private Image _faceBookToggleImage;
        [SerializeField]
        private Text _faceBookToggleOnText;
        [SerializeField]
        private Text _faceBookToggleOffText;
        [SerializeField]
        private Text _faceBookToggleNameText;

        [SerializeField]
        private Toggle _googlePlayToggle;
        [SerializeField]
        private Image _googlePlayToggleImage;
        [SerializeField]
        private Text _googlePlayToggleOnText;
        [SerializeField]
        private Text _googlePlayToggleOffText;
        [SerializeField]
        private Text _googlePlayToggleNameText;

        [SerializeField]
        private Toggle _animationsToggle;
        [SerializeField]
        private Image _animationsToggleImage;
        [SerializeField]
        private Text _animationsToggleOnText;
        [SerializeField]
        private Text _animationsToggleOffText;
        [SerializeField]
        private Text _animationsNameText;

        [SerializeField]
        private ScrollRect _languagesScrollView;
        [SerializeField]
        private UiTextLocalizerComponent _languagesScrollViewNameText;

        [SerializeField]
        private Text _questionsButtonText;
        [SerializeField]
        private Text _termsOfUseButtonText;
        [SerializeField]
        private Text _screenshotButtonText;
        [SerializeField]
        private Text _privacyPolicyButtonText;

        [SerializeField]
        private Sprite _toggleOnSprite;
        [SerializeField]
        private Sprite _toggleOffSprite;

        [SerializeField]
        private LanguageView _languageViewPrefab;

        [SerializeField]
        private Slider _musicVolumeSlider;

        [SerializeField]
        private Slider _soundVolumeSlider;

        private Sequence _sequence;

        private List<LanguageView> _languageViews = new List<LanguageView>();

        protected override void OnViewModelReady()
        {
            ViewModel.FacebookStatusChanged += ViewModelOnFacebookStatusChanged;

            // Calling the handler after setting isOn also writes the value back to the view model;
            // for Facebook, writing true calls Login and writing false calls Logout.
            _faceBookToggle.isOn = ViewModel.FaceBookEnabled;
            OnFaceBookToggleValueChanged();

            _googlePlayToggle.isOn = ViewModel.GooglePlayEnabled;
            OnGooglePlayValueChanged();

            _animationsToggle.isOn = ViewModel.AnimationsEnabled;
            OnAnimationsToggleValueChanged();

            // Only locales whose code is one of these three get an entry; all other supported
            // locales are skipped.
            foreach (var model in ViewModel.Languages)
            {
                if (model.Value.LocaleCode == "Russian"
                    || model.Value.LocaleCode == "English"
                    || model.Value.LocaleCode == "Turkish")
                {
                    InstantiateElement(model.Value);
                }
            }

            ViewModel.SettingsChanged += Redraw;
            ViewModel.SelectedLanguageChanged += OnSelectedLanguageChanged;
            // Called once directly so the entry matching the saved language starts selected.
            OnSelectedLanguageChanged();

            _musicVolumeSlider.value = ViewModel.SavedMusicVolume;
            _soundVolumeSlider.value = ViewModel.SavedSoundVolume;
        }

        private void ViewModelOnFacebookStatusChanged(bool logedIn)
        {
            _faceBookToggle.isOn = logedIn;
        }

        /// <summary>
        /// Changes audible music volume while the slider moves without storing it;
        /// MusicVolumeChangeCompleted stores the final value.
        /// </summary>
        public void MusicVolumeChanged()
        {
            ViewModel.CurrentMusicVolume = _musicVolumeSlider.value;
        }

        public void MusicVolumeChangeCompleted()
        {
            ViewModel.SavedMusicVolume = _musicVolumeSlider.value;
        }

        public void SoundVolumeChanged()
        {
            ViewModel.CurrentSoundVolume = _soundVolumeSlider.value;
        }

        /// <summary>
        /// Storing sound volume also plays a test UI sound in the view model.
        /// </summary>
        public void SoundVolumeChangeCompleted()
        {
            ViewModel.SavedSoundVolume = _soundVolumeSlider.value;
        }

        private void Redraw()
        {

        }

        private void OnSelectedLanguageChanged()
        {
            foreach (var languageView in _languageViews)
            {
                // An entry is selected exactly when its locale code equals the stored language.
                languageView.ViewModel.Selected = (languageView.ViewModel.LocaleCode == ViewModel.SelectedLanguage);
            }
        }

        private void InstantiateElement(LanguageViewModel viewModel)
        {
            var languageView = Instantiate(_languageViewPrefab);
            // Each entry is listed in _languageViews, so OnBeforeClose can detach this click
            // handler from every entry it was attached to.
            languageView.Clicked += OnLanguageSelected;
            languageView.SetViewModel(viewModel);
            languageView.transform.SetParent(_languagesScrollView.content.transform);
            _languageViews.Add(languageView);
        }

        public void OnFaceBookToggleValueChanged()
        {
            ViewModel.FaceBookEnabled = _faceBookToggle.isOn;
            SetToggleState(_faceBookToggle, _faceBookToggleOnText, _faceBookToggleOffText,
                _faceBookToggleImage, ViewModel.FaceBookEnabled);
        }

        public void OnGooglePlayValueChanged()
        {
            ViewModel.GooglePlayEnabled = _googlePlayToggle.isOn;
            SetToggleState(_googlePlayToggle, _googlePlayToggleOnText, _googlePlayToggleOffText,
                _googlePlayToggleImage, ViewModel.GooglePlayEnabled);
        }

        public void OnAnimationsToggleValueChanged()
        {
            ViewModel.AnimationsEnabled = _animationsToggle.isOn;
            SetToggleState(_animationsToggle, _animationsToggleOnText, _animationsToggleOffText,
                _animationsToggleImage, ViewModel.AnimationsEnabled);
        }

        /// <summary>
        /// Enabled sets the on sprite, slides the toggle to X 130 over 0.1 s, shows the on text and
        /// hides the off text; disabled uses the off sprite, X 30 and the opposite texts.
        /// </summary>
        private void SetToggleState(Toggle toggle, Text toggleOnText, Text toggleOffText,
            Image toggleBackground, bool enabled)
        {
            if (enabled)
            {
                toggleBackground.sprite = _toggleOnSprite;
                toggle.GetComponent<RectTransform>().DOAnchorPosX(TOGGLE_ON_POSITION, TOGGLE_SWAP_SPEED);
            }
            else
            {
                toggleBackground.sprite = _toggleOffSprite;
                toggle.GetComponent<RectTransform>().DOAnchorPosX(TOGGLE_OFF_POSITION, TOGGLE_SWAP_SPEED);
            }

            toggleOnText.gameObject.SetActive(enabled);
            toggleOffText.gameObject.SetActive(!enabled);
        }

        private void OnLanguageSelected(LanguageViewModel languageViewModel)
        {
            // Stores the choice, then marks only the clicked entry as selected without waiting for
            // SelectedLanguageChanged.
            ViewModel.SelectedLanguage = languageViewModel.LocaleCode;

            foreach (var languageView in _languageViews)
            {
                languageView.ViewModel.Selected = (languageView.ViewModel.LocaleCode == languageViewModel.LocaleCode);
            }
        }

        public void OnQuestionsButtonClick()
        {
            ViewModel.ShowFAQWindow();
        }

        public void OnTermsOfUseButtonClick()
        {
            print("OnTermsOfUseButtonClick");
        }

        public void OnScreenshotButtonClick()
        {
            print("OnScreenshotButtonClick");
        }

        public void OnPrivacyPolicyButtonClick()
        {
            print("OnPrivacyPolicyButtonClick");
        }

        /// <summary>
        /// Detaches everything attached in OnViewModelReady and InstantiateElement so handlers no
        /// longer reach this view.
        /// </summary>
        protected override void OnBeforeClose()
        {
            ViewModel.FacebookStatusChanged -= ViewModelOnFacebookStatusChanged;

            ViewModel.SettingsChanged -= Redraw;

            ViewModel.SelectedLanguageChanged -= OnSelectedLanguageChanged;


            foreach (var languageView in _languageViews)
            {
                languageView.Clicked -= OnLanguageSelected;
            }
        }
    }
}
