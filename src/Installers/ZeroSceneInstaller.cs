/*
 * Zenject installer for the zero scene. The init queue controller, UI modification service, signal
 * manager and character view model are bound as singletons. Other view models and controllers are
 * transient, and the yes/no dialog comes from a prefab resource. An old-style signal and factories
 * for skin components and lookup parts are also declared.
 */
using DanceBattle.Character;
using static Services.Network.ItemReceivedResponse;
using Services.UiModificationService;
using Ui.LoadingUI_Welcome;
using Ui.YesNoDialog;
using UnityEngine;
using Zenject;

namespace Installers
{
    public class ZeroSceneInstaller : MonoInstaller {
        [SerializeField] private CharacterSkinComponent _characterSkinComponent;

        public override void InstallBindings() {
            Container.Bind<ZeroSceneInitQueueController>().AsSingle();
            Container.Bind<InitialScreenAvatarController>().AsTransient();
            Container.Bind<CharacterInitialScreenViewModel>().AsTransient();
            Container.Bind<UiModificationService>().AsSingle();
            Container.Bind<YesNoDialogViewModel>().AsTransient();
            Container.Bind<YesNoDialogView>().FromComponentInNewPrefabResource("Ui/Windows/LightweightYesNoDialog").AsTransient();
            Container.DeclareSignalOld<CharacterInitialDataReadySignal>();
            Container.Bind<SignalManager>().AsSingle();
            // Each factory Create instantiates a fresh copy of the serialized skin component's
            // GameObject.
            Container.BindFactory<CharacterSkinComponent, CharacterSkinComponent.Factory>().FromComponentInNewPrefab(_characterSkinComponent.gameObject);
            Container.BindInterfacesAndSelfTo<CharacterViewModel>().AsSingle();
            Container.BindFactory<ItemId, CharacterLookupPart, CharacterLookupPart.Factory>();
        }
    }
}
