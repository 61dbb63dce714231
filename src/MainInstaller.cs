/*
 * Zenject installer for the main scene that wires up its object graph. InstallBindings registers
 * services as shared singletons and view models as transient, so each resolve gets a fresh one. It
 * also declares signals, binds factories for views and data objects, and sets up pre-filled memory
 * pools. The pass is bracketed by two GameAnalytics design events for the PreInit process. Start
 * runs afterwards against the same container: it hides the input handler, begins Init stat
 * tracking, logs version data and hands a scene transform to the context message manager.
 */
using Input;
using Map;
using Services;
using Services.Store;
using Ui;
using UnityEngine;
using System;
using GameAnalyticsSDK;
using Ui.Office;
using Ui.Shop;
using Ui.CharacterMenu;
using Ui.Dialogs;
using Map.Objects.Characters;
using Services.CollectionsService;
using Ui.ColorSelector;
using Ui.Customization;
using Ui.Customization.BeautySalon;
using Ui.Customization.Interior;
using Ui.Customization.Wardrobe;
using Ui.Leaderboard;
using Ui.Menu;
using Zendesk;
using Ui.ActionMenu.ObjectMovementMenu;
using Ui.Alerts;
using Ui.CollectionsList;
using Ui.Common;
using System.Linq;
using System.Collections.Generic;
using Ui.Collection;
using Ui.GetContent;
using Ui.Mainscreen;
using Ui.Mainscreen.RewardLimitTimer;
using Ui.RateGameWindow;
using Ui.Tutorial;
using Map.Objects.Static;
using CategoryServiceInstance = Services.CategoriesService.CategoryServiceInstance;
using Quest = Services.Quests.Quest;
using Common;
using Isometric;
using Utils;
using Utils.Task;
using Utils.Time;
using Zenject;
using Map.Obstacles;
using Services.Animations;
using Services.CharactersInteractions;
using Services.Dialogs;
using Services.Inventory;
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using Services.Notifications;
using Services.Office;
using Services.Quests;
using Services.Quests.Data;
using Services.Quests.StageCheckers;
using Services.Social.Facebook;
using Services.Sound;
using Services.Stats;
using Services.Tutorial;
using Services.UiModificationService;
using CameraMovement;
using Services.Events;
using Services.Lobbies;
using Ui.Chat;
using Ui.Chat.Conversations;
using Ui.EventCreate;
using Ui.EventParticipants;
using Ui.Events;
using Ui.FAQ;
using Ui.ChatMessage;
using Ui.Chat.ChatPanel;
using Services.ChatService;
using Services.RaitingService;
using Ui.LoadingUI_Welcome;
using Ui.MetaMap;
using Ui.MetaMap.Bubble;
using Ui.Profile;
using Ui.Reward;
using Ui.Settings;
using Ui.Department;
using Ui.Quests;
using Ui.Quotes;
using Ui.Shop.BundleOpening;
using Ui.StartDanceBattle;
using Ui.StatsAnimation;
using Ui.YesNoDialog;
using Services.StuffObtainigService;
using Installers;

/// <summary>
/// Scene references come from serialized fields set in the Unity inspector. Everything else is
/// built by the container or resolved from its parent.
/// </summary>
public sealed class MainInstaller : MonoInstaller
{
    /// <summary>
    /// Holds the GameObject, not the component. InstallBindings pulls the MapView component off it
    /// when binding, so the object must carry a MapView or the bound instance is null.
    /// </summary>
    [SerializeField] private GameObject MapView;
    /// <summary>
    /// Parent transform handed to ContextMessageManager.Init in Start.
    /// </summary>
    [SerializeField] private Transform _contextMessagesContainer;
    /// <summary>
    /// Scene instance bound directly into the container. Start also switches its GameObject off.
    /// </summary>
    [SerializeField] private InputHandlerComponent InputHandler;
    [SerializeField] private GameObject _obstacleGridView;
    /// <summary>
    /// The GetComponent call at binding time resolves the ZendeskManager on this component's
    /// GameObject, and that component is bound as the single instance.
    /// </summary>
    [SerializeField] private ZendeskManager _zendeskManager;

    /// <summary>
    /// Filled in Start from the container. It is not injected, because an installer's fields are
    /// not targets for its own bindings.
    /// </summary>
    private StatService _statService;

    /// <summary>
    /// Order inside this method only matters for the code that runs here directly. Zenject resolves
    /// bindings after installation, so a service may depend on one registered further down. An
    /// exception thrown here stops the rest of the bindings and skips the closing analytics event.
    /// </summary>
    public override void InstallBindings()
    {
        // Sends a design event named from the PreInit process string plus ":start". It pairs with
        // the ":complete" event at the end of this method.
        GameAnalytics.NewDesignEvent($"{Process.PreInit.GetStringValue()}:start");

        // ResourceProvider comes from the first parent container rather than this one. The scene
        // context must therefore have a parent, because First throws on an empty sequence. Its
        // prefab references feed every FromComponentInNewPrefab binding below.
        var resourceProvider = Container.ParentContainers.First().Resolve<ResourceProvider>();

        Container.Bind<StatService>().AsSingle();
        Container.Bind<LocalNotificationsService>().AsSingle();
        Container.Bind<ZendeskManager>().FromInstance(_zendeskManager.GetComponent<ZendeskManager>()).AsSingle();
        Container.Bind<CategoriesService>().AsSingle();
        // BindInterfacesAndSelfTo also binds every interface the type implements. Zenject
        // lifecycle interfaces such as IInitializable then get called by the container. NonLazy
        // creates the instance when the container starts instead of on first injection.
        Container.BindInterfacesAndSelfTo<TutorialService>().AsSingle().NonLazy();
        Container.Bind<ILeaderBoardService>().To<LeaderBoardService>().AsSingle();

        // FromNew is the default provider, so this is plain constructor injection with a single
        // shared instance.
        Container.Bind<IsometricProjector>().FromNew().AsSingle();
        Container.Bind<InputHandlerComponent>().FromInstance(InputHandler).AsSingle();
        Container.Bind<ContextMessageManager>().AsSingle();
        
        // No scope is given, but FromInstance always supplies the one component taken from the
        // serialized MapView object.
        Container.Bind<MapView>().FromInstance(MapView.GetComponent<MapView>());
        
        // Bound to its interfaces as well, so consumers can request the time source by interface
        // while sharing this single instance.
        Container.BindInterfacesAndSelfTo<ServerSyncedTimeProvider>().AsSingle();
        Container.Bind<TaskScheduler>().AsSingle();

        // NonLazy services are built at container start even if nothing injects them. Their
        // constructor-time setup, such as subscriptions, happens right away.
        Container.Bind<ObjectsInteractionHandler>().AsSingle().NonLazy();

        // Instantiates a new copy of the avatar camera prefab from the parent's ResourceProvider.
        // AsSingle means it is instantiated once, on first resolve.
        Container.Bind<AvatarCameraComponent>().
            FromComponentInNewPrefab(resourceProvider.AvatarCameraComponent).AsSingle();
        Container.Bind<CharacterStatsService>().AsSingle();
        Container.Bind<ViewingOptions>().AsSingle();
        Container.Bind<AnimationService>().AsSingle().NonLazy();
        Container.Bind<MapModel>().AsSingle();
        Container.BindInterfacesAndSelfTo<ObstacleMapModel>().AsSingle();
        Container.BindInterfacesAndSelfTo<CharacterStateService>().AsSingle();
        Container.Bind<DialogEngine>().AsSingle();
        Container.Bind<ItemInventoryService>().AsSingle();
        Container.BindInterfacesAndSelfTo<StaticObjectOwnService>().AsSingle();
        Container.Bind<QuestTargetMonitoringService>().AsSingle();
        Container.BindInterfacesAndSelfTo<NotificationsService>().AsSingle();
        Container.Bind<EventManager>().AsSingle();
        Container.Bind<ProxyEventManager>().AsSingle();
        Container.Bind<LobbyManager>().AsSingle();
        Container.Bind<ObjectsRelocationService>().AsSingle();
        Container.Bind<ObjectsObtainingService>().AsSingle();
        Container.Bind<CharacterViewFactory>().AsSingle();
        Container.Bind<LocationService>().AsSingle();
        // This NonLazy group (bundle opening, stuff obtaining, ambient sounds and music) is
        // created eagerly at container start.
        Container.Bind<BundleOpeningManager>().AsSingle().NonLazy();
        Container.Bind<StuffObtainigService>().AsSingle().NonLazy();
        Container.Bind<LocationsAmbientSoundsManager>().AsSingle().NonLazy();
        Container.Bind<MusicManager>().AsSingle().NonLazy();
        Container.Bind<BubbleManager>().AsSingle();
        Container.Bind<InteractionsInitiationService>().AsSingle();
        Container.Bind<InteractionsHandlingService>().AsSingle();
        Container.Bind<InteractionsRequestsService>().AsSingle();
        Container.Bind<InteractionsSoundsManager>().AsSingle().NonLazy();
        Container.Bind<InteractionsNotificationsService>().AsSingle().NonLazy();
        Container.Bind<LocationZoomDataStorage>().AsSingle();
        Container.Bind<ObstacleRelocationManager>().AsSingle();
        Container.Bind<StoreService>().AsSingle();
        Container.Bind<ViewedRateGameWindowService>().AsSingle();
        Container.Bind<GameRatingService>().AsSingle();
        Container.Bind<RateGameService>().AsSingle();
        Container.Bind<CharacterMenuViewCreator>().AsSingle();
        Container.Bind<UiManager>().AsSingle();
        Container.Bind<MoneyExchangeService>().AsSingle();
        Container.Bind<ServerEventsUiShower>().AsSingle().NonLazy();
        Container.Bind<BuyForGameCurrencyService>().AsSingle();
        Container.Bind<OfficeManger>().AsSingle();
        Container.Bind<QuestsManager>().AsSingle();
        Container.Bind<QuestsNotificator>().AsSingle();
        Container.Bind<QuestViewedService>().AsSingle();
        Container.Bind<ViewedQuestData>().AsSingle();
        Container.Bind<FacebookService>().AsSingle();
        Container.Bind<MaterialProvider>().AsSingle();
        Container.Bind<FreeGiftsCooldownService>().AsSingle();
        Container.Bind<GiftService>().AsSingle().NonLazy();
        Container.Bind<StatsFlyInAnimationService>().AsSingle();
        Container.Bind<UiModificationService>().AsSingle();
        Container.Bind<ChatService>().AsSingle();
        Container.Bind<InterloctursStorage>().AsSingle();
        // Transient view models from here on get a new instance per resolve or injection. Two
        // views never share view-model state through the container.
        Container.Bind<MainscreenViewModel>().AsTransient();
        Container.Bind<WardrobeViewModel>().AsTransient();
        Container.Bind<PlayerNameViewModel>().AsTransient();
        Container.Bind<BeautySalonViewModel>().AsTransient();
        Container.Bind<ObjectMovementMenuViewModel>().AsTransient();
        Container.Bind<StatsAnimationViewModel>().AsTransient();
        Container.Bind<ChatViewModel>().AsTransient();
        Container.Bind<ChatPanelViewModel>().AsTransient();
        Container.Bind<ConversationsPanelViewModel>().AsTransient();
        Container.Bind<EventsViewModel>().AsTransient();
        Container.Bind<EventParticipantsViewModel>().AsTransient();
        Container.Bind<EventCreateViewModel>().AsTransient();
        Container.Bind<MetaMapViewModel>().AsTransient();
        Container.Bind<RewardViewModel>().AsTransient();
        Container.Bind<SettingsViewModel>().AsTransient();
        Container.Bind<FAQViewModel>().AsTransient();
        Container.Bind<QuestsViewModel>().AsTransient();
        Container.Bind<QuotesViewModel>().AsTransient();
        Container.Bind<OfficeViewModel>().AsTransient();
        Container.Bind<DepartmentViewModel>().AsTransient();
        Container.Bind<ProfileViewModel>().AsTransient();
        Container.Bind<ShopViewModel>().AsTransient();
        Container.Bind<BundleInfoViewModel>().AsTransient();
        Container.Bind<NotificationsViewModel>().AsTransient();
        Container.Bind<NotificationViewModel>().AsTransient();
        Container.Bind<MyCharacterMenuViewModel>().AsTransient();
        Container.Bind<OthersCharacterMenuViewModel>().AsTransient();
        Container.Bind<NpcCharacterMenuViewModel>().AsTransient();
        Container.Bind<StartDanceBattleViewModel>().AsTransient();
        Container.Bind<RewardLimitTimerViewModel>().AsTransient();
        Container.Bind<LeaderboardViewModel>().AsTransient();
        Container.Bind<InteriorViewModel>().AsTransient();
        Container.Bind<YesNoDialogViewModel>().AsTransient();
        Container.Bind<GetContentViewModel>().AsTransient();
        Container.Bind<ListMenuViewModel>().AsTransient();
        Container.Bind<BundleOpeningViewModel>().AsTransient();
        Container.Bind<DialogViewModel>().AsTransient();
        Container.Bind<RateGameWindowViewModel>().AsTransient();
        Container.Bind<TutorialDialogViewModel>().AsTransient();
        Container.Bind<CollectionsListViewModel>().AsTransient();
        Container.Bind<CollectionViewModel>().AsTransient();

        // Eager like the other NonLazy bindings, so it exists before any lazily created service is
        // first used.
        Container.Bind<ErrorHandlingService>().AsSingle().NonLazy();
        Container.Bind<HudData>().AsSingle();
        Container.Bind<StaticObjectViewFactory>().AsSingle();
        Container.Bind<MultiplayerMapProxy>().AsSingle();
        
        Container.Bind<CollectionsService>().AsSingle();
        Container.Bind<CollectionItemsFactory>().AsSingle();
        
        // Consumers depend on the interface; this is the only implementation bound to it here.
        Container.Bind<ICharacterAvatarImageProvider>().To<CharacterAvatarImageProvider>().AsSingle();

        //Signals

        Container.DeclareSignalOld<MetaMapOpenedSignal>();
        // Each signal type is declared once in this container. Declaring the same signal twice, or
        // leaving one out that code fires, makes Zenject fail at install or fire time.
        Container.DeclareSignalOld<MetaMapClosedSignal>();
        Container.DeclareSignalOld<CharacterInitialDataReadySignal>();
        Container.DeclareSignalOld<DepartmentOpenedSignal>();
        Container.DeclareSignalOld<CustomizationItemSelectedSignal>();
        Container.DeclareSignalOld<TriedToCreateEventSignal>();
        Container.DeclareSignalOld<StatsFlyInAnimationRequaredSignal>();
        Container.DeclareSignalOld<StatFlyInAnimationFinishedSignal>();
        Container.DeclareSignalOld<StatsFlyInAnimationFinishedSignal>();
        Container.DeclareSignalOld<ButtonPressedSignal>();
        Container.DeclareSignalOld<ItemSelectedSignal>();
        Container.DeclareSignalOld<CharacterMenuOpenedSignal>();
        Container.DeclareSignalOld<CharacterMenuClosedSignal>();
        Container.DeclareSignalOld<CollectionViewClosedSignal>();
        Container.DeclareSignalOld<MainSceneIsGoingToDestroySignal>();
        Container.DeclareSignalOld<MainInitCompleteSignal>();

        // Factory classes bound as plain singletons. They are resolved like services, not through
        // BindFactory.
        Container.Bind<StaticObjectModel.Factory>().AsSingle();
        Container.Bind<CharacterViewModelFactory>().AsSingle();
        Container.Bind<StoreCardViewModelFactory>().AsSingle();


        //Prefab Facrories

        Container.BindFactory<ClickCircleView, ClickCircleView.ClickCircleViewFactory>()
            .FromComponentInNewPrefab(resourceProvider.ClickCircleView);

        // Each Create call with a MenuButtonViewModel instantiates a new copy of the
        // MenuButtonView prefab. The argument is injected into the view's component along with
        // container bindings. The type is fully qualified to pick the Ui.CharacterMenu variant.
        Container.BindFactory<MenuButtonViewModel, Ui.CharacterMenu.MenuButtonView, Ui.CharacterMenu.MenuButtonView.Factory>()
            .FromComponentInNewPrefab(resourceProvider.MenuButtonView);

        Container.BindFactory<DepartmentCardViewModel, DepartmentCardView, DepartmentCardView.Factory>()
            .FromComponentInNewPrefab(resourceProvider.DepartmentCardView);

        // With no From clause, the factory constructs DepartmentDataProvider through its
        // constructor, injecting the Department argument. No prefab is involved.
        Container.BindFactory<GetDepartmentsResponse.Department, DepartmentDataProvider, DepartmentDataProvider.Factory>();

        Container.BindFactory<TaskCardViewModel, TaskCardView, TaskCardView.Factory>()
            .FromComponentInNewPrefab(resourceProvider.TaskCardView);

        // Two runtime arguments: the task data and the DepartmentDataProvider it belongs to. Both
        // are matched by type when injecting TaskDataProvider.
        Container.BindFactory<GetTasksResponse.Task, DepartmentDataProvider, TaskDataProvider, TaskDataProvider.Factory>();

        Container.BindFactory<Interlocutor.InterlocutorInitialData, Interlocutor, Interlocutor.Factory>();

        // Event and lobby view models are made per server response item through these factories.
        // Binding them transient above would not pass the response argument.
        Container.BindFactory<
            GetEventsResponse.Event,
            EventViewModel,
            EventViewModel.EventViewModelFactory
        >();

        Container.BindFactory<
            GetLobbiesResponse.Lobby,
            LobbyViewModel,
            LobbyViewModel.LobbyViewModelFactory
        >();

        Container.BindFactory<LocationMetaData, LocationBubbleData, LocationBubbleData.Factory>();

        // Runtime arguments are matched by type, so the single int passed to Create is what
        // CharacterBubbleData receives for its int dependency.
        Container.BindFactory<int, CharacterBubbleData, CharacterBubbleData.Factory>();

        Container.BindFactory<string, LocationButtonViewModel, LocationButtonViewModel.Factory>();

        // Quests are built from QuestData. Stages take their owning Quest plus StageData, so a
        // Stage is always created with a reference to the Quest it belongs to.
        Container.BindFactory<QuestData, Quest, Quest.Factory>();
        Container.BindFactory<Quest, StageData, Stage, Stage.Factory>();

        Container.BindFactory<
            ButtonVisualizationData,
            ButtonView,
            ButtonView.Factory
        >().FromComponentInNewPrefab(resourceProvider.ButtonView);

        
        // Bound as a singleton class rather than a BindFactory. Its creation logic lives in
        // StageCheckerFactory itself.
        Container.Bind<StageCheckerFactory>().AsSingle();

        Container.BindFactory<
            Quest,
            QuestButtonView,
            QuestButtonView.Factory
        >().FromComponentInNewPrefab(resourceProvider.QuestButtonView);

        Container.BindFactory<Stage, StageView, StageView.Factory>()
            .FromComponentInNewPrefab(resourceProvider.StageView);

        Container.BindFactory<
            string,
            LocationTypeSelectorButton,
            LocationTypeSelectorButton.Factory
        >().FromComponentInNewPrefab(resourceProvider.LocationTypeSelectorButton);

        Container.BindFactory<FloorObjectData, FloorViewModel, FloorViewModel.Factory>();

        // The same CollectionItemData type feeds two different factories. The caller picks
        // inventory or interaction items by which factory it injects.
        Container.BindFactory<CollectionItemData, InventoryCollectionItem, InventoryCollectionItem.Factory>();
        Container.BindFactory<CollectionItemData, InteractionCollectionItem, InteractionCollectionItem.Factory>();
        // Collections take a definition and a bool flag at creation. CollectionRewardObtainer
        // below also receives a Collection.
        Container.BindFactory<
            CollectionDefinition,
            bool,
            Collection,
            Collection.Factory
        >();

        // The pool instantiates 9 ItemPatternButton prefabs up front and parents them under a
        // "SelectorButtons" group transform. By default Zenject expands a pool when spawns exceed
        // what is free.
        Container.BindMemoryPool<ItemPatternButtonView, ItemPatternButtonView.Pool>()
            .WithInitialSize(9)
            .FromComponentInNewPrefab(resourceProvider.ItemPatternButton)
            .UnderTransformGroup("SelectorButtons");

        Container.BindFactory<string, CategoryServiceInstance, SubCategorySelectorButtonView, SubCategorySelectorButtonView.Factory>()
            .FromComponentInNewPrefab(resourceProvider.SubCategorySelectorButtonView);

        Container.BindFactory<string, CategoryServiceInstance, CategorySelectorButtonView, CategorySelectorButtonView.Factory>()
            .FromComponentInNewPrefab(resourceProvider.CategorySelectorButtonView);
        // Two pools of the same ItemCard type are told apart by their pool classes. This one uses
        // the LookUpItemView prefab and the next the InteriorItemView prefab. At 50 each, 100
        // cards are pre-instantiated when the pools are created.
        Container.BindMemoryPool<ItemCard, ItemCard.LookUpFactory>()
            .WithInitialSize(50)
            .FromComponentInNewPrefab(resourceProvider.LookUpItemView)
            .UnderTransformGroup("LookUpCards");
        Container.BindMemoryPool<ItemCard, ItemCard.InteriorFactory>()
            .WithInitialSize(50)
            .FromComponentInNewPrefab(resourceProvider.InteriorItemView)
            .UnderTransformGroup("InteriorCards");
        // ItemCard.Factory is a plain singleton; the two pools above are separate bindings it can
        // depend on.
        Container.Bind<ItemCard.Factory>().AsSingle();
        
        // Three runtime arguments: the button's sprite, an observable bool and the category
        // service instance the button belongs to.
        Container.BindFactory<
            Sprite,
            ObservedValue<bool>,
            CategoryServiceInstance, ItemSelectorButtonView, ItemSelectorButtonView.Factory>()
            .FromComponentInNewPrefab(resourceProvider.ItemSelectorButtonView);

        // One InitialData type drives three item factories, for cloth, body part and interior
        // items. Which item class is produced depends on the factory used.
        Container.BindFactory<
            AItem.InitialData,
            ClothItem,
            ClothItem.Factory
        >();
        
        Container.BindFactory<
            AItem.InitialData,
            BodypartItem,
            BodypartItem.Factory
        >();
        
        Container.BindFactory<
            AItem.InitialData,
            InteriorItem,
            InteriorItem.Factory
        >();
        
        // Each obtainer wraps an IObtainableItem for one acquisition route: resources, bundle,
        // event or gift. The collection-reward variant also needs the Collection.
        Container.BindFactory<
            IObtainableItem,
            BuyForResourcesObtainer,
            BuyForResourcesObtainer.Factory
        >();
        
        Container.BindFactory<
            IObtainableItem,
            FromBundleObtainer,
            FromBundleObtainer.Factory
        >();
        
        Container.BindFactory<
            IObtainableItem,
            FromEventObtainer,
            FromEventObtainer.Factory
        >();
        
        Container.BindFactory<
            IObtainableItem,
            FromGiftObtainer,
            FromGiftObtainer.Factory
        >();
        
        Container.BindFactory<
            IObtainableItem,
            Collection,
            CollectionRewardObtainer,
            CollectionRewardObtainer.Factory
        >();
        
        // ObtainersFactory is a plain singleton alongside the per-route obtainer factories above.
        Container.Bind<ObtainersFactory>().AsSingle();
        
        // Parameterless factories: each Create returns a new leaderboard data future built by
        // constructor injection.
        Container.BindFactory<
            GlobalLeaderBoardDataFuture,
            GlobalLeaderBoardDataFuture.Factory
        >();
        
        Container.BindFactory<
            GroupLeaderBoardDataFuture,
            GroupLeaderBoardDataFuture.Factory
        >();

        // A DialogGraph is built from a list of dialog entries plus one string, both passed at
        // creation.
        Container.BindFactory<
            List<DialogData>,
            string,
            DialogGraph,
            DialogGraph.Factory
        >();
        
        //Others

        Container.BindInterfacesAndSelfTo<RewardLimitService>().AsSingle();
        
        Container.Bind<ViewedCardsService>().AsSingle();
        Container.Bind<ViewedEventsService>().AsSingle();
        Container.Bind<ViewedGiftCardsService>().AsSingle();
        Container.Bind<ViewedPrivateChatMessagesService>().AsSingle();

        // Resolving IInitCompleteHandler from this container yields this single
        // DanceSessinonDropHandler instance.
        Container.Bind<IInitCompleteHandler>().To<DanceSessinonDropHandler>().AsSingle();
        
        // Reached only if every binding above succeeded, so a start event without a matching
        // complete marks a failed install.
        GameAnalytics.NewDesignEvent($"{Process.PreInit.GetStringValue()}:complete");
    }

    /// <summary>
    /// Resolves from the container filled by InstallBindings and relies on those bindings being
    /// present.
    /// </summary>
    public override void Start()
    {
        // Deactivating the GameObject stops its components from receiving Unity updates. Input
        // stays off until something reactivates this object.
        InputHandler.gameObject.SetActive(false);
        // Resolving here creates the singleton StatService if nothing has yet. The same instance
        // is shared with every other consumer.
        _statService = Container.Resolve<StatService>();
        // Begins tracking the Init process, which follows the PreInit phase reported by the
        // analytics events in InstallBindings.
        _statService.TrackStart(Process.Init);

        // ApplicationConfig is not bound in this installer, so the resolve falls through to a
        // parent container.
        var applicationConfig = Container.Resolve<ApplicationConfig>();
        // Prints the build id, then the public and internal store versions on one line, for
        // example "Build id: X\nStore version: Y (Z)".
        Debug.Log(string.Format("Build id: {0}\nStore version: {1} ({2})",
            applicationConfig.Version.BuildId, applicationConfig.Version.StorePublicVersion, applicationConfig.Version.StoreInternalVersion));
        
        // The message manager needs its container transform before showing messages, so this call
        // must precede any context message.
        Container.Resolve<ContextMessageManager>().Init(_contextMessagesContainer);
    }
}
