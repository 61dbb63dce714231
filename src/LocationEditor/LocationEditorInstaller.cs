/*
 * Sets up the Zenject container for the location editor scene, registering the map, obstacle,
 * definition, quest, UI, sound, localization and network types that the editor shares with the
 * rest of the game. Objects assigned in the inspector are bound as ready instances: the map view,
 * the input handler, the resource provider, and three components taken from the main camera. Most
 * other types are bound AsSingle, so the container builds one on first request.
 * EditorNetworkService and EditorStaticObjectOwnService are bound to their interfaces as well as
 * to themselves, so a class that asks for an interface, such as IStaticObjectOwnService in
 * LocationEditorController, receives them. InstallBindings only declares bindings; objects are
 * built as they are resolved.
 */
using Assets.Scripts.CameraMovement;
using Assets.Scripts.Services;
using Common;
using Input;
using Map;
using Map.Objects.Characters;
using Map.Objects.Static;
using Map.Obstacles;
using Services;
using Services.Bundle;
using Services.Definitions;
using Services.Events;
using Services.Localization;
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using Services.Quests;
using Services.Quests.StageCheckers;
using Services.Resource;
using Services.Sound;
using Services.Stats;
using Services.UiModificationService;
using Services.UserOptionsService;
using CameraMovement;
using Isometric;
using LocationEditor;
using Services.Notifications;
using Ui;
using Ui.ActionMenu.ObjectMovementMenu;
using Ui.CharacterMenu;
using Ui.EventCreate;
using Ui.Mainscreen;
using Utils;
using UnityEngine;
using Zenject;
using EventManager = Services.Events.EventManager;

namespace LocationEditor
{
public class LocationEditorInstaller : MonoInstaller
{
    /// <summary>
    /// Scene references set in the inspector; InstallBindings reads them directly, so each one must
    /// be assigned before the container is built.
    /// </summary>
    [SerializeField] private GameObject MapView;
    [SerializeField] private GameObject MainCamera;
    [SerializeField] private InputHandlerComponent InputHandler;
    [SerializeField] private ResourceProvider _resourceProvider;

    public override void InstallBindings()
    {
        // GetComponent runs at install time, so the instance bound here is whatever MapView
        // component the assigned GameObject carries when bindings are installed.
        Container.Bind<MapView>().FromInstance(MapView.GetComponent<MapView>());
        Container.Bind<MapModel>().AsSingle();
        Container.Bind<CharacterViewModelFactory>().AsSingle();
        Container.Bind<CharacterViewFactory>().AsSingle();
        Container.Bind<CharacterStateService>().AsSingle();
        Container.Bind<StaticObjectViewFactory>().AsSingle();
        Container.Bind<StaticObjectModel.Factory>().AsSingle();
        Container.Bind<IsometricProjector>().FromNew().AsSingle();
        Container.Bind<ViewingOptions>().AsSingle();
        Container.Bind<IObstacleMapModel>().To<ObstacleMapModel>().AsSingle();
        Container.Bind<ObstacleMapModel>().AsSingle();
        Container.Bind<DefinitionService>().AsSingle();
        Container.Bind<ObstacleRelocationManager>().AsSingle();
        Container.Bind<LocationService>().AsSingle();
        // Lets callers inject EventViewModel.EventViewModelFactory and create an EventViewModel
        // from a GetEventsResponse.Event, with the view model's own dependencies filled by the
        // container.
        Container.BindFactory<GetEventsResponse.Event, EventViewModel, EventViewModel.EventViewModelFactory>();
        Container.Bind<ViewedEventsService>().AsSingle();
        Container.DeclareSignalOld<ButtonPressedSignal>();
        // EventManager, bound below, listens for the main scene going away.
        Container.DeclareSignalOld<MainSceneIsGoingToDestroySignal>();
        Container.Bind<UiModificationService>().AsSingle();
        Container.BindInterfacesAndSelfTo<EditorNetworkService>().AsSingle();
        Container.Bind<ApplicationConfig>().AsSingle();
        Container.Bind<AuthService>().AsSingle();
        Container.Bind<QuestsManager>().AsSingle();
        Container.Bind<StatService>().AsSingle();
        Container.Bind<EventManager>().AsSingle();
        Container.Bind<UiManager>().AsSingle();
        Container.Bind<QuestsNotificator>().AsSingle();
        Container.Bind<StageCheckerFactory>().AsSingle();
        // Stage.Factory builds a Stage from its Quest and StageData; Quest.Factory is registered
        // further down.
        Container.BindFactory<Quest, Services.Quests.Data.StageData, Stage, Stage.Factory>();
        Container.Bind<ImageManager>().AsSingle();
        Container.Bind<ResourceProvider>().FromInstance(_resourceProvider).AsSingle();
        Container.Bind<GrafanaService>().AsSingle();
        Container.Bind<BuyForGameCurrencyService>().AsSingle();
        Container.Bind<MoneyExchangeService>().AsSingle();
        Container.Bind<BundleService>().AsSingle();
        // The camera follower, the isometric camera and the focus component are all read from the
        // same MainCamera object, so that object must carry all three components.
        Container.Bind<CameraCharacterFoloverComponent>().FromInstance(MainCamera.GetComponent<CameraCharacterFoloverComponent>()).AsSingle();
        Container.Bind<ObjectsInteractionHandler>().AsSingle();
        Container.Bind<InputHandlerComponent>().FromInstance(InputHandler).AsSingle();
        Container.Bind<IsometricCameraComponent>().FromInstance(MainCamera.GetComponent<IsometricCameraComponent>()).AsSingle();
        Container.Bind<ObjectsRelocationService>().AsSingle();
        Container.BindInterfacesAndSelfTo<EditorStaticObjectOwnService>().AsSingle();
        Container.Bind<ObjectsObtainingService>().AsSingle();
        Container.Bind<ResourcesService>().AsSingle();
        Container.Bind<LocalNotificationsService>().AsSingle();
        Container.Bind<ViewedQuestData>().AsSingle();
        Container.Bind<QuestViewedService>().AsSingle();

        Container.Bind<ContextMessageManager>().AsSingle();
        // FromNewComponentOnNewGameObject creates a fresh GameObject that holds the
        // DefaultMonoBehaviour instance.
        Container.Bind<DefaultMonoBehaviour>().FromNewComponentOnNewGameObject().AsSingle();
        Container.Bind<INotificationsService>().To<NotificationsService>().AsSingle();
        Container.Bind<ILocalizationService>().To<LocalizationService>().AsSingle();
        Container.Bind<ILocalizationController>().To<LocalizationService>().AsSingle();
        Container.BindFactory<QuestData, Quest, Quest.Factory>();
        Container.Bind<MultiplayerService>().AsSingle();
        Container.Bind<IUserOptionsService>().To<UserOptionsService>().AsSingle();
        Container.Bind<MusicVolume>().AsSingle();
        Container.Bind<ISoundManagerVolumeController>().To<SoundManager>().AsSingle();
        Container.Bind<Localization>().AsSingle();
        Container.Bind<SoundVolume>().AsSingle();

        Container.Bind<LocationZoomDataStorage>().AsSingle();
        // AsTransient gives every injection point its own new NotificationsViewModel rather than a
        // shared one.
        Container.Bind<NotificationsViewModel>().AsTransient();
        Container.Bind<INotificationServiceData>().To<NotificationsService>().AsSingle();
        // The prefab is read from _resourceProvider.MenuButtonView while bindings are being
        // installed, so the serialized resource provider has to be set before this line runs; each
        // Create call instantiates that prefab and returns its MenuButtonView component.
        Container.BindFactory<MenuButtonViewModel, MenuButtonView, MenuButtonView.Factory>().FromComponentInNewPrefab(_resourceProvider.MenuButtonView);


        // Transient as well, so each movement menu gets its own view model.
        Container.Bind<ObjectMovementMenuViewModel>().AsTransient();
        Container.Bind<Ui.Utils.MapObjectFocusComponent>().FromInstance(MainCamera.GetComponent<Ui.Utils.MapObjectFocusComponent>()).AsSingle();
        // LocationEditorController uses this factory both when loading floors from a definition
        // and when adding a new floor.
        Container.BindFactory<FloorObjectData, FloorViewModel, FloorViewModel.Factory>();
        
        Container.Bind<MaterialProvider>().AsSingle();
    }
}
}
