/*
 * MonoBehaviour that drives the zero scene. On Start it initializes Fabric, GameAnalytics and the
 * Grafana event logger, subscribes to the init queue controller, and runs it. When the queue
 * completes, it destroys the scene camera and game context and loads Main additively through
 * Zenject. A failed task shows a yes/no dialog built from the task's error info under an overlay
 * canvas; a failed queue is only logged.
 */
using Fabric.Runtime;
using GameAnalyticsSDK;
using Mellemex.EventLog;
using Services;
using Services.Dialogs;
using Ui.Base;
using Ui.YesNoDialog;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils.Task;
using Zenject;

namespace Installers
{
    public class ZeroSceneInitRunner : MonoBehaviour
    {
        [SerializeField] private GameObject _gameContext;
        [SerializeField] private YesNoDialogView _yesNoDialogViewPrefab;
        private ZeroSceneInitQueueController _zeroSceneInitQueueController;
        private ZenjectSceneLoader _zenjectSceneLoader;
        private DiContainer _diContainer;
        private GrafanaService _grafanaService;
        private ZeroSceneInitQueueData _zeroSceneInitQueueData;
        private YesNoDialogView _yesNoDialogViewInstance;

        /// <summary>
        /// Zenject calls this injection method on scene objects before Start, so every field used
        /// by Start is already set.
        /// </summary>
        [Inject]
        private void OnPostInject(ZeroSceneInitQueueController zeroSceneInitQueueController, ZenjectSceneLoader zeneSceneLoader, GrafanaService grafanaService,
            DiContainer diContainer, ZeroSceneInitQueueData zeroSceneInitQueueData) {
            _grafanaService = grafanaService;
            _zeroSceneInitQueueController = zeroSceneInitQueueController;
            _zenjectSceneLoader = zeneSceneLoader;
            _diContainer = diContainer;
            _zeroSceneInitQueueData = zeroSceneInitQueueData;
        }

        private void Start()
        {
            Fabric.Runtime.Fabric.Initialize();
            GameAnalytics.Initialize();
            InitGrafana();
            // Subscriptions are made before Run so that events raised during the controller's
            // start are not missed.
            _zeroSceneInitQueueController.QueueCompleted += ZeroSceneInitQueueControllerOnQueueCompleted;
            _zeroSceneInitQueueController.TaskFailed += ZeroSceneInitQueueControllerOnTaskFailed;
            _zeroSceneInitQueueController.QueueFailed += ZeroSceneInitQueueControllerOnQueueFailed;
            _zeroSceneInitQueueController.Run();
        }

        private void ZeroSceneInitQueueControllerOnQueueCompleted() {
            // The zero scene's camera and context are destroyed first, then Main is loaded
            // additively alongside whatever remains of this scene.
            Destroy(GameObject.Find("Camera"));
            Destroy(_gameContext);
            _zenjectSceneLoader.LoadScene("Main", LoadSceneMode.Additive);
        }

        private void ZeroSceneInitQueueControllerOnTaskFailed(IInitializeTask<InitializeErrorInfo> initializeTask) {
            // The dialog takes its header, message, button text and press callback from the failed
            // task's error info, with a green yes button and a red no button.
            var yesNoViewOptions = new YesNoDialogViewOptions(initializeTask.ErrorInfo.ErrorHeaderText, initializeTask.ErrorInfo.ErrorMessageText,
                                                              initializeTask.ErrorInfo.ErrorButtonText, initializeTask.ErrorInfo.ButtonPressed,
                                                              yesButtonColor: ButtonColor.Green, noButtonColor: ButtonColor.Red);

            var parent = GameObject.Find("OverLoadingConvas").transform;
            _yesNoDialogViewInstance = InstantiateElement(_yesNoDialogViewPrefab, parent, yesNoViewOptions);
        }

        private void ZeroSceneInitQueueControllerOnQueueFailed(DependencyQueue<InitializeErrorInfo> dependencyQueue) {
            // Queue failure produces only a log entry; no dialog is shown for it.
            Debug.LogErrorFormat("INIT QUEUE FAILED {0}", dependencyQueue);
        }

        /// <summary>
        /// Builds the dialog through a child container bound to the options, so the view's
        /// IViewOptions dependency resolves to them, then parents it, places it and also hands it
        /// the options directly.
        /// </summary>
        private YesNoDialogView InstantiateElement(YesNoDialogView prefab, Transform parent, YesNoDialogViewOptions yesNoDialogViewOptions) {
            // A sub-container keeps the IViewOptions binding local to this dialog instead of
            // adding it to the scene container.
            DiContainer childContainer = _diContainer.CreateSubContainer();
            childContainer.Bind<IViewOptions>().FromInstance(yesNoDialogViewOptions);
            var instance = childContainer.InstantiatePrefabForComponent<YesNoDialogView>(_yesNoDialogViewPrefab);
            instance.gameObject.transform.SetParent(parent);
            // Setting it as last sibling draws the dialog above the parent's other children; scale
            // and position are reset because SetParent keeps world values.
            instance.gameObject.transform.SetAsLastSibling();
            instance.gameObject.transform.localScale = Vector3.one;
            instance.gameObject.transform.localPosition = Vector3.zero;
            instance.SetViewOptions(yesNoDialogViewOptions);

            return instance;
        }
        
        private void InitGrafana() {
            // The logger lives on a new, otherwise empty GameObject and is configured before being
            // handed to the Grafana service.
            var logger = new GameObject().AddComponent<MellemexEventLogger>();
            logger.Uri = "http://event-log.example";
            logger.MaxPackSize = 10;
            logger.AutoFlushTimeout = 10;
            logger.Domain = "sh";
            logger.AllowConsoleOutput = true;
            _grafanaService.Init(logger);
            // The level provider is read lazily on each call, returning 1 until a startup task
            // fills CharacterInitialState and the state's level after that.
            _grafanaService.Init(() => _zeroSceneInitQueueData.CharacterInitialState == null ? 1 : _zeroSceneInitQueueData.CharacterInitialState.level.level);
        }
    }
}
