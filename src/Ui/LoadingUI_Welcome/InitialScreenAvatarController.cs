/*
 * Drives the preview character on the initial screen. Init must run before anything else: it
 * creates a skin component from the factory and places it at (0, -1, 0). SetPreset builds lookup
 * data from a preset's items and gender and refreshes the injected character view model. Nothing
 * here links that view model to the created component.
 */
using DanceBattle.Character;
using Services.Network.Responses;
using UnityEngine;
using Zenject;
using Map.Objects.Characters;

namespace Ui.LoadingUI_Welcome
{
    public class InitialScreenAvatarController
    {
        private readonly CharacterSkinComponent.Factory _characterSkinFactory;
        private readonly CharacterViewModel _characterViewModel;
        private CharacterSkinComponent _characterSkinComponent;

        [Inject]
        public InitialScreenAvatarController(CharacterViewModel characterViewModel, CharacterSkinComponent.Factory characterSkinFactory)
        {
            _characterViewModel = characterViewModel;
            _characterSkinFactory = characterSkinFactory;
        }

        public void Init()
        {
            _characterSkinComponent = _characterSkinFactory.Create();
            // World position, set straight after creation.
            _characterSkinComponent.transform.position = new Vector3(0, -1, 0);
        }

        public void SetPreset(GetPresetsDefinitionsResponse.Preset preset)
        {
            CharacterViewModel.CharacterLookupData presetGraphicsLookupData = new CharacterViewModel.CharacterLookupData(
                preset.Items,
                preset.CharacterGender);
            
            _characterViewModel.Refresh(presetGraphicsLookupData);
        }
    }
}
