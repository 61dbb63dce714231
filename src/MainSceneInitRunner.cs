/*
 * Drives the main scene's start-up: once Zenject has injected its services, it sets up the UI
 * layers, builds the initialization tasks, orders them in a dependency queue and shows a splash
 * screen fed by weighted per-task progress monitors. Each task is either created through
 * CreateTask and injected, or built by hand when it needs constructor arguments, then queued and
 * paired with a monitor. When the queue completes, the runner fires the completion signal, shows
 * the HUD, enables input and notifies every init-complete handler. A failing task instead raises a
 * dialog over the loading screen.
 */
using System.Collections.Generic;
using DanceBattle.Services;
using Ui.LoadingScreen;
using Initialization.Network;
using Input;
using Services;
using Services.Definitions;
using Services.Dialogs;
using Services.Location;
using Services.Sound;
using Ui;
using Ui.Base;
using Services.Social.Facebook;
using Services.Stats;
using Ui.Mainscreen.RewardLimitTimer;
using Ui.YesNoDialog;
using UnityEngine;
using Utils;
using Utils.Monitoring;
using Utils.Task;
using Zendesk;
using Zenject;

/// <summary>
/// Start uses every field set in OnPostInject, so the component relies on Zenject injecting it
/// before Unity calls Start.
/// </summary>
public class MainSceneInitRunner : MonoBehaviour
{
    private DiContainer _diContainer;
    private InputHandlerComponent _inputHandlerComponent;
    private ZendeskManager _zendeskManager;
    private StatService _statService;
    private DanceBattleResultData _danceBattleResultData;
    private DefinitionService _definitionService;
    /// <summary>
    /// Created in Start. The task-failure handler unsubscribes itself through this field.
    /// </summary>
    private DependencyQueue<InitializeErrorInfo> _dependencyQueue;
    private RewardLimitService _rewardLimitService;
    private MainInitCompleteSignal _mainInitCompleteSignal;


    /// <summary>
    /// Root of the scene's UI hierarchy. InitUi and the error dialog look up canvases by child name
    /// under it.
    /// </summary>
    [SerializeField]
    private GameObject UiRoot;

    /// <summary>
    /// Zenject method injection: it stores the resolved services for Start and for the queue
    /// callbacks.
    /// </summary>
    [Inject]
    private void OnPostInject(
        DiContainer diContainer,
        ZendeskManager zendeskManager,
        InputHandlerComponent inputHandlerComponent,
        StatService statService,
        DanceBattleResultData danceBattleResultData,
        DefinitionService definitionService,
        RewardLimitService rewardLimitService,
        MainInitCompleteSignal mainInitCompleteSignal)
    {
        _mainInitCompleteSignal = mainInitCompleteSignal;
        _definitionService = definitionService;
        _diContainer = diContainer;
        _inputHandlerComponent = inputHandlerComponent;
        _zendeskManager = zendeskManager;
        _statService = statService;
        _danceBattleResultData = danceBattleResultData;
        _rewardLimitService = rewardLimitService;
    }

    private void Start()
    {
        _definitionService.Inject(_diContainer);
        // The UI layers must be registered with UiManager before the failure dialog or the
        // completion handler shows any view.
        InitUi();
        _dependencyQueue = new DependencyQueue<InitializeErrorInfo>();

        // Pairs each task's progress monitor with a weight, and the combined monitor is handed to
        // the splash screen below.
        var monitors = new List<KeyValuePair<AProcessMonitor, int>>();

        // This step is added only after a return from a dance battle. Otherwise it stays null, and
        // the dependency on it is skipped below.
        Initialization.GetCharacterIdTask getCharacterIdTask = null;
        if (_danceBattleResultData.ReturnedFromDanceBattle)
        {
            getCharacterIdTask = CreateTask<Initialization.GetCharacterIdTask>() as Initialization.GetCharacterIdTask;
            _dependencyQueue.AddTask(getCharacterIdTask);
            monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(getCharacterIdTask), 1));
        }

        var InitMultiplayerMapProxyTask = CreateTask<Initialization.InitMultiplayerMapProxyTask>() as Initialization.InitMultiplayerMapProxyTask;
        _dependencyQueue.AddTask(InitMultiplayerMapProxyTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(InitMultiplayerMapProxyTask), 1));

        // Kept as the concrete type because its GetInitialLocation and the collections task's
        // constructor both use it.
        var initMyCharacterTask = CreateTask<Initialization.InitMyCharacterTask>() as Initialization.InitMyCharacterTask;
        _dependencyQueue.AddTask(initMyCharacterTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initMyCharacterTask), 1));

        // The lambda defers reading the location until the task invokes it. The dependency on the
        // character task set below is what orders that read after the character is initialized.
        var initPlayerLocationTask = new Initialization.InitializeFirstLocationTask(() => initMyCharacterTask.GetInitialLocation());
        _diContainer.Inject(initPlayerLocationTask);
        _dependencyQueue.AddTask(initPlayerLocationTask);
        // Weighted 10 against 1 for every other step, so this step takes a larger share of the
        // loading bar. With the character id step present there are 23 steps, a total weight of
        // 32, and this one alone moves the bar about a third.
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initPlayerLocationTask), 10));

        var initializeDOTweenTask = CreateTask<Initialization.InitializeDOTweenTask>();
        _dependencyQueue.AddTask(initializeDOTweenTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initializeDOTweenTask), 1));

        var clickTask = CreateTask<Initialization.ClickViewCreateTask>();
        _dependencyQueue.AddTask(clickTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(clickTask), 1));

        var initStoreTask = CreateTask<Initialization.InitStoreTask>();
        _dependencyQueue.AddTask(initStoreTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initStoreTask), 1));

        var initLocationTask = CreateTask<Initialization.InitLocationServiceTask>();
        _dependencyQueue.AddTask(initLocationTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initLocationTask), 1));

        var initOfficeManagerTask = CreateTask<Initialization.InitOfficeManagerTask>();
        _dependencyQueue.AddTask(initOfficeManagerTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initOfficeManagerTask), 1));

        var initQuestsTask = CreateTask<Initialization.InitQuestsTask>();
        _dependencyQueue.AddTask(initQuestsTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initQuestsTask), 1));

        var InitDialogEngine = CreateTask<InitDialogEngine>();
        _dependencyQueue.AddTask(InitDialogEngine);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(InitDialogEngine), 1));

        var InitInteractionInitiationServiceTask = CreateTask<Initialization.InitInteractionInitiationServiceTask>();
        _dependencyQueue.AddTask(InitInteractionInitiationServiceTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(InitInteractionInitiationServiceTask), 1));

        var initEventManagerTask = CreateTask<Initialization.Network.InitEventManagerTask>();
        _dependencyQueue.AddTask(initEventManagerTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initEventManagerTask), 1));

        var initFacebookTask = CreateTask<InitFacebookTask>();
        _dependencyQueue.AddTask(initFacebookTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initFacebookTask), 1));

        var initFreeGiftsCooldownTask = CreateTask<Initialization.InitFreeGiftsCooldownTask>();
        _dependencyQueue.AddTask(initFreeGiftsCooldownTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initFreeGiftsCooldownTask), 1));

        var initStatsFlyInAnimationServiceTask = CreateTask<Initialization.InitStatsFlyInAnimationServiceTask>();
        _dependencyQueue.AddTask(initStatsFlyInAnimationServiceTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initStatsFlyInAnimationServiceTask), 1));

        var initChatServiceTask = CreateTask<Services.ChatService.InitChatServiceTask>();
        _dependencyQueue.AddTask(initChatServiceTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initChatServiceTask), 1));

        var initRateGameServiceTask = CreateTask<Initialization.InitRateGameServiceTask>();
        _dependencyQueue.AddTask(initRateGameServiceTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initRateGameServiceTask), 1));

        var initLobbyManagerTask = CreateTask<Initialization.InitLobbyManagerTask>();
        _dependencyQueue.AddTask(initLobbyManagerTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initLobbyManagerTask), 1));

        var initInventoryTask = CreateTask<Initialization.InitInventoryTask>();
        _dependencyQueue.AddTask(initInventoryTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initInventoryTask), 1));

        // This task takes the character task as a constructor argument, so it is built by hand and
        // then injected before queuing, as CreateTask does.
        var initCollectionsTask = new Initialization.InitCollectionsTask(initMyCharacterTask);
        _diContainer.Inject(initCollectionsTask);
        _dependencyQueue.AddTask(initCollectionsTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initCollectionsTask), 1));

        var initGrafanaMain = CreateTask<Services.InitGrafanaMain>()
            as Services.InitGrafanaMain;
        _dependencyQueue.AddTask(initGrafanaMain);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initGrafanaMain), 1));

        // Takes three string arguments, so it is built by hand. No dependency is set for it below,
        // so it waits on no other step.
        var initTutorialServiceTask = new Initialization.InitTutorialServiceTask(
            "tutor_state.json",
            "main",
            "checkpoint.txt");
        _diContainer.Inject(initTutorialServiceTask);
        _dependencyQueue.AddTask(initTutorialServiceTask);
        monitors.Add(new KeyValuePair<AProcessMonitor, int>(new InitializeTaskMonitor(initTutorialServiceTask), 1));


        // The character task waits on the id task only when the dance-battle path created it.
        if (getCharacterIdTask != null)
        {
            _dependencyQueue.SetDependency(initMyCharacterTask, getCharacterIdTask);
        }

        // SetDependency(a, b) makes a wait for b. One chain runs from character id to character,
        // then location service, then the first location, then inventory, then collections. Quests
        // wait on the location service and the dialog engine waits on quests.
        _dependencyQueue.SetDependency(InitMultiplayerMapProxyTask, initMyCharacterTask);

        _dependencyQueue.SetDependency(initRateGameServiceTask, initMyCharacterTask);

        _dependencyQueue.SetDependency(initOfficeManagerTask, initMyCharacterTask);

        // The location lockers read the character's stats when they are injected.
        _dependencyQueue.SetDependency(initLocationTask, initMyCharacterTask);

        _dependencyQueue.SetDependency(initQuestsTask, initLocationTask);
        _dependencyQueue.SetDependency(initQuestsTask, initMyCharacterTask);
        _dependencyQueue.SetDependency(initPlayerLocationTask, initMyCharacterTask);

        _dependencyQueue.SetDependency(initStoreTask, initMyCharacterTask);

        _dependencyQueue.SetDependency(InitDialogEngine, initQuestsTask);

        _dependencyQueue.SetDependency(InitInteractionInitiationServiceTask, initMyCharacterTask);

        _dependencyQueue.SetDependency(initEventManagerTask, initMyCharacterTask);

        _dependencyQueue.SetDependency(initFacebookTask, initPlayerLocationTask);

        // The click view waits only for DOTween, and neither of these two waits on the character.
        _dependencyQueue.SetDependency(clickTask, initializeDOTweenTask);

        _dependencyQueue.SetDependency(initPlayerLocationTask, initLocationTask);
        // The first location therefore waits on three steps: character, location service and event
        // manager.
        _dependencyQueue.SetDependency(initPlayerLocationTask, initEventManagerTask);

        _dependencyQueue.SetDependency(initFreeGiftsCooldownTask, initMyCharacterTask);

        _dependencyQueue.SetDependency(initChatServiceTask, initMyCharacterTask);

        // The lobbies are those of the location the player starts in.
        _dependencyQueue.SetDependency(initLobbyManagerTask, initPlayerLocationTask);

        _dependencyQueue.SetDependency(initRateGameServiceTask, initEventManagerTask);

        _dependencyQueue.SetDependency(initStatsFlyInAnimationServiceTask, initMyCharacterTask);
        _dependencyQueue.SetDependency(initInventoryTask, initMyCharacterTask);
        _dependencyQueue.SetDependency(initInventoryTask, initPlayerLocationTask);
        _dependencyQueue.SetDependency(initCollectionsTask, initMyCharacterTask);
        _dependencyQueue.SetDependency(initCollectionsTask, initInventoryTask);
        _dependencyQueue.SetDependency(initGrafanaMain, initMyCharacterTask);

        // Handlers are attached before Start, so no event the queue raises once it begins is
        // missed.
        _dependencyQueue.QueueCompleted += OnQueueCompleted;
        _dependencyQueue.QueueFailed += OnQueueFailed;
        _dependencyQueue.TaskFailed += OnTaskFailed;
        _dependencyQueue.Start();

        // The splash screen is shown after the queue has started, and the monitor is started only
        // once the splash screen holds it.
        MultiMonitor multiMonitor = new MultiMonitor(monitors);
        _diContainer.Resolve<ISplashScreenService>().ShowSplash(multiMonitor);
        multiMonitor.Start();
    }

    /// <summary>
    /// The new() constraint lets tasks be built without arguments. Injecting before returning fills
    /// each task's injected members before the queue sees it. The return type is the task
    /// interface, so callers that need the concrete type cast with as.
    /// </summary>
    private IInitializeTask<InitializeErrorInfo> CreateTask<T>() where T : class, IInitializeTask<InitializeErrorInfo>, new()
    {
        var task = new T();
        _diContainer.Inject(task);
        return task;
    }

    private void OnQueueCompleted(DependencyQueue<InitializeErrorInfo> queue)
    {
        // Fired before the reward limits, the support manager and stats are set up.
        _mainInitCompleteSignal.Fire();
        _rewardLimitService.Initialize();
        _zendeskManager.Init();
        _statService.TrackComplete(Process.Init);
        // Detaches itself, so a later completion raised by this queue does not run this handler
        // again.
        queue.QueueCompleted -= OnQueueCompleted;

        _diContainer.Resolve<StatService>().TrackComplete(Process.Init);

        // The HUD and stats animation view are shown only after every queued task has finished,
        // and the input handler is activated after them.
        var uiManager = _diContainer.Resolve<UiManager>();
        uiManager.ShowHud<Ui.Mainscreen.MainscreenView>();
        uiManager.ShowStatsAnimationView<Ui.StatsAnimation.StatsAnimationView>();
        _inputHandlerComponent.gameObject.SetActive(true);
        // Every IInitCompleteHandler bound in the container is notified. When none are bound,
        // ResolveAll yields an empty list and nothing runs.
        var initCompleteHandlers = _diContainer.ResolveAll<IInitCompleteHandler>();
        initCompleteHandlers.ForEach(it => it.HandleInitComplete());

        UnityEngine.Input.multiTouchEnabled = true;
    }

    private void OnTaskFailed(IInitializeTask<InitializeErrorInfo> task)
    {
        // Unsubscribes at once, so only the first failing task shows a dialog. Later failures
        // reach no handler here.
        _dependencyQueue.TaskFailed -= OnTaskFailed;
        var uiManager = _diContainer.Resolve<UiManager>();
        // The dialog's header, message, button label and button callback all come from the failing
        // task's ErrorInfo.
        var yesNoDialogView = uiManager.Show<YesNoDialogView>(new YesNoDialogViewOptions(
            task.ErrorInfo.ErrorHeaderText,
            task.ErrorInfo.ErrorMessageText,
            task.ErrorInfo.ErrorButtonText,
            task.ErrorInfo.ButtonPressed));
        // Re-parented under the OverLoadingConvas child of UiRoot, the same object InitUi
        // registers as that layer.
        yesNoDialogView.transform.SetParent(UiRoot.transform.Find("OverLoadingConvas"));
    }

    private void OnQueueFailed(DependencyQueue<InitializeErrorInfo> obj)
    {
        // Only logs the queue. The dialog the user sees comes from OnTaskFailed.
        Debug.LogErrorFormat("INIT QUEUE FAILED {0}", obj);
    }

    private void InitUi()
    {
        // Maps each UiLayer to its canvas by child name under UiRoot. Transform.Find returns null
        // for a missing name, so reading .gameObject would throw and stop Start.
        var layers = new Dictionary<UiLayer, GameObject>();
        layers[UiLayer.Screen] = UiRoot.transform.Find("Screen Canvas").gameObject;
        layers[UiLayer.MetaMap] = UiRoot.transform.Find("MetaMap Canvas").gameObject;
        layers[UiLayer.PopUp] = UiRoot.transform.Find("Popup Canvas").gameObject;
        layers[UiLayer.Shop] = UiRoot.transform.Find("Shop Canvas").gameObject;
        layers[UiLayer.Dialog] = UiRoot.transform.Find("Dialog Canvas").gameObject;
        layers[UiLayer.LoadingScreen] = UiRoot.transform.Find("LoadingScreen Canvas").gameObject;
        layers[UiLayer.OverLoadingConvas] = UiRoot.transform.Find("OverLoadingConvas").gameObject;
        layers[UiLayer.StatsAnimationCanvas] = UiRoot.transform.Find("StatsAnimationCanvas").gameObject;
        layers[UiLayer.Tutorial] = UiRoot.transform.Find("Tutorial Canvas").gameObject;

        // The menu canvas prefab is loaded from Resources and passed to UiManager together with
        // the layer map. Resources.Load returns null if nothing exists at that path.
        var menuCanvas = Resources.Load<GameObject>("Ui/Common/MenuCanvas");
        _diContainer.Resolve<UiManager>().Init(layers, menuCanvas);
    }
}
