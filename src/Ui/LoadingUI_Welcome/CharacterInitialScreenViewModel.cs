using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;
using Zenject;
using Ui.LoadingScreen;

namespace Ui.LoadingUI_Welcome
{
    public class CharacterInitialScreenViewModel
    {
        /// <summary>
        /// The empty default delegate lets the event be raised with no subscribers.
        /// </summary>
        public event System.Action<List<GetPresetsDefinitionsResponse.Preset>> PresetsDefinitionsLoaded = delegate(List<GetPresetsDefinitionsResponse.Preset> obj) { };

        /// <summary>
        /// Null until the first successful load. Only the Female and Male keys are ever filled.
        /// </summary>
        private Dictionary<CharacterGender, List<GetPresetsDefinitionsResponse.Preset>> _characterProfiles;

        public CharacterGender GenderSelected { get; set; }

        private GetPresetsDefinitionsResponse.Preset _presetSelected;

        public GetPresetsDefinitionsResponse.Preset PresetSelected
        {
            get
            {
                return _presetSelected;
            }
            set
            {
                _presetSelected = value;
                // Every assignment redraws the preview avatar, even if the preset is the same.
                _initialScreenAvatarController.SetPreset(_presetSelected);
            }
        }

        public List<GetPresetsDefinitionsResponse.Preset> Profiles
        {
            // Throws when the dictionary is still null, or when the selected gender is neither
            // Female nor Male.
            get { return _characterProfiles[GenderSelected]; }
        }

        private readonly ISplashScreenService _splashScreenService;
        private readonly NetworkService _networkService;
        private readonly CharacterInitialDataReadySignal _characterInitialDataReadySignal;
        private readonly InitialScreenAvatarController _initialScreenAvatarController;
        private readonly Services.GrafanaService _grafanaService;
        private readonly Services.ZeroSceneWindowShower _zeroSceneWindowShower;
        
        [Inject]
        public CharacterInitialScreenViewModel(InitialScreenAvatarController initialScreenAvatarController, CharacterInitialDataReadySignal characterInitialDataReadySignal, NetworkService networkService, 
            ISplashScreenService splashScreenService, Services.GrafanaService grafanaService, Services.ZeroSceneWindowShower zeroSceneWindowShower)
        {
            _grafanaService = grafanaService;
            _zeroSceneWindowShower = zeroSceneWindowShower;
            _characterInitialDataReadySignal = characterInitialDataReadySignal;
            _networkService = networkService;
            _splashScreenService = splashScreenService;
            _initialScreenAvatarController = initialScreenAvatarController;
            // The avatar is created at construction, before any preset exists. The splash is
            // hidden so this screen is visible.
            _initialScreenAvatarController.Init();
            _splashScreenService.HideSplash();
            
            GenderSelected = CharacterGender.Female;
        }

        public void GetPresetsDefinitions()
        {
            _grafanaService.LogTutorStepStart("welcome_npcdialog_city_mayor", -1, -1, "main", -1);

            // Handlers are attached after the call returns, so this relies on the loader finishing
            // later.
            UrlLoader<GetPresetsDefinitionsResponse> loader = _networkService.GetPresetsDefinitions();
            loader.Completed += OnPresetsDefinitionsLoaderCompleted;
            loader.Failed += OnPresetsDefinitionsLoadingFailed;
        }

        private void OnPresetsDefinitionsLoaderCompleted(UrlLoader<GetPresetsDefinitionsResponse> loader)
        {
            GetPresetsDefinitionsResponse response = loader.Response;

            // A response that carries an error goes to the failure path, which also removes both
            // handlers.
            if (response.HasError)
            {
                OnPresetsDefinitionsLoadingFailed(loader, response.error.message);
                return;
            }
            
            // On success the handlers are removed only after the error check, so each loader is
            // released on exactly one path.
            loader.Completed -= OnPresetsDefinitionsLoaderCompleted;
            loader.Failed -= OnPresetsDefinitionsLoadingFailed;

            _characterProfiles = new Dictionary<CharacterGender, List<GetPresetsDefinitionsResponse.Preset>>();
            // Example: result [F1, M1, F2] gives Female → [F1, F2] and Male → [M1]. The event
            // still receives the full list.
            _characterProfiles[CharacterGender.Female] = response.result.Where(it => it.CharacterGender == CharacterGender.Female).ToList();
            _characterProfiles[CharacterGender.Male] = response.result.Where(it => it.CharacterGender == CharacterGender.Male).ToList();

            PresetsDefinitionsLoaded(response.result);
        }

        private void OnPresetsDefinitionsLoadingFailed(UrlLoader<GetPresetsDefinitionsResponse> loader, string error)
        {
            // The handlers are removed before a retry, because each retry creates a new loader
            // with its own subscriptions.
            loader.Completed -= OnPresetsDefinitionsLoaderCompleted;
            loader.Failed -= OnPresetsDefinitionsLoadingFailed;
            Debug.LogErrorFormat("Failed to load presets difinitions: {0}", error);
            // The input stays blocked until the presets come; the dialog's button asks again.
            _zeroSceneWindowShower.ShowNoConnectionWindow(GetPresetsDefinitions);
        }

        public void StartGame()
        {
            _grafanaService.LogTutorStepComplete("welcome_npcdialog_city_mayor", -1, -1, "main", -1);
            _splashScreenService.ShowSplash();
            // PresetSelected must have been set by now. If it is null, reading PresetId throws.
            _characterInitialDataReadySignal.Fire(new CharacterInitialData(GenderSelected, PresetSelected.PresetId));
        }
    }
}
