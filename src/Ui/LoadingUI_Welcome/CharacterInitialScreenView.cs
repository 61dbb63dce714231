/*
 * Unity view for the initial character screen. Injection hands it the view model, subscribes to
 * preset loading and starts the request, with input blocked until presets arrive. Start sizes the
 * camera, seeds the gender selector from the view model and listens to both selectors. When
 * presets load or the gender changes, the preset selector is rebuilt from that gender's profiles
 * with the first one preselected. The start button hands off to the view model and destroys this
 * view.
 */
using System.Collections.Generic;
using Map.Objects.Characters;
using Services.Network.Responses;
using UnityEngine;
using UnityEngine.UI;
using Ui.Utils;
using Zenject;
using System.Linq;
using Services.Network;
using Ui.LoadingScreen;

namespace Ui.LoadingUI_Welcome
{
    public class CharacterInitialScreenView : MonoBehaviour
    {
		[SerializeField] private GenderSelector            _genderSelector;
		[SerializeField] private PresetSelector            _presetSelector;
		[SerializeField] private UiTextLocalizerComponent  _profileNameLocalizerComponent;
		[SerializeField] private Camera                    _camera;
		[SerializeField] private RectTransform             _inputBlocker;
		[SerializeField] private Image _background;
		
        private      CharacterInitialScreenViewModel       ViewModel { get; set; }
        
        /// <summary>
        /// Zenject calls this on injection, before Start, so ViewModel is already set when Start
        /// reads GenderSelected.
        /// </summary>
        [Inject]
        private void OnPostInject(CharacterInitialScreenViewModel viewModel)
        {
            ViewModel = viewModel;
            ViewModel.PresetsDefinitionsLoaded += OnPresetsDefinitionsLoaded;
            ViewModel.GetPresetsDefinitions();
        }

        private const float BaseHeight = 1080;
        private const float RelativeCameraHeight = 2.5f;
        
        private void Start()
        {
            _background.mainTexture.filterMode = FilterMode.Bilinear;
            // Adds to the scene's size rather than replacing it. At a height of 1080 it adds 0.5,
            // and at 540 it adds 1.0.
            _camera.orthographicSize += BaseHeight / Screen.height / 2;
            // Y offset = 2.5 × 1080 / height. That gives 2.5 at a height of 1080 and 3.75 at 720.
            _camera.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, RelativeCameraHeight * 1080 / Screen.height);
			_genderSelector.Value.Value = ViewModel.GenderSelected;
			_genderSelector.Value.Changed += OnGenderValueChanged;
			_presetSelector.Value.Changed += OnProfileValueChanged;
		}
		
		private void OnPresetsDefinitionsLoaded(List<GetPresetsDefinitionsResponse.Preset> definitions)
		{
			// Hiding the blocker is what lets the player use the selectors, and this happens only
			// after a successful load.
			_inputBlocker.gameObject.SetActive(false);
			// Reuses the gender handler to fill the preset selector for the gender already
			// selected.
			OnGenderValueChanged(ViewModel.GenderSelected);
		}

        private void OnProfileValueChanged(GetPresetsDefinitionsResponse.Preset preset)
        {
            ViewModel.PresetSelected = preset;
            _profileNameLocalizerComponent.SetKey(preset.ProfileNameLocalizationKey);
        }

        private void OnGenderValueChanged(CharacterGender characterGender)
        {
            ViewModel.GenderSelected = characterGender;
			// Profiles reads the dictionary built on a successful load, so this depends on input
			// staying blocked until then. First() throws if the gender has no presets.
			_presetSelector.CreateButtonsValues(ViewModel.Profiles, ViewModel.Profiles.First());
		}

        public void OnStartGameButtonClicked()
        {
            ViewModel.StartGame();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            _genderSelector.Value.Changed -= OnGenderValueChanged;
        }
    }
}
