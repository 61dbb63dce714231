/*
 * Builds and starts the zero-scene startup sequence. Ten tasks are created, injected through the
 * Zenject container, registered in a DependencyQueue and linked to each other, and then the queue
 * is started. Run adds the tasks, subscribes to the queue's events, and only then starts it.
 * Completion, queue failure and task failure are passed on through this class's own events, and
 * GameAnalytics design events are logged at start and at completion.
 */
using System;
using GameAnalyticsSDK;
using Initialization;
using Initialization.Network;
using Services;
using Utils;
using Utils.Task;
using Zenject;

namespace Installers
{
    public class ZeroSceneInitQueueController {
        private readonly DiContainer _diContainer;
        private readonly DependencyQueue<InitializeErrorInfo> _dependencyQueue = new();
        public ZeroSceneInitQueueController(DiContainer diContainer) {
            _diContainer = diContainer;
        }
        public event Action QueueCompleted;
        public event Action<DependencyQueue<InitializeErrorInfo>> QueueFailed;
        public event Action<IInitializeTask<InitializeErrorInfo>> TaskFailed;
        public void Run() {
            GameAnalytics.NewDesignEvent($"{Services.Stats.Process.ZeroInit.GetStringValue()}:start");
            AddTasks();
            // Handlers are attached before Start so that a completion or failure raised while
            // Start is still running reaches them.
            Subscribe();
            _dependencyQueue.Start();
        }
        private void Subscribe() {
            _dependencyQueue.QueueCompleted += DependencyQueueOnQueueCompleted;
            _dependencyQueue.QueueFailed += DependencyQueueOnQueueFailed;
            _dependencyQueue.TaskFailed += DependencyQueueOnTaskFailed;
        }
        private void DependencyQueueOnTaskFailed(IInitializeTask<InitializeErrorInfo> initializeTask) {
            // Unsubscribing here forwards only the first task failure; later task failures from
            // the same queue are not reported through TaskFailed.
            _dependencyQueue.TaskFailed -= DependencyQueueOnTaskFailed;
            TaskFailed?.Invoke(initializeTask);
        }
        private void DependencyQueueOnQueueFailed(DependencyQueue<InitializeErrorInfo> dependencyQueue) {
            // As with task failures, only the first queue failure is forwarded before this handler
            // detaches.
            _dependencyQueue.QueueFailed -= DependencyQueueOnQueueFailed;
            QueueFailed?.Invoke(dependencyQueue);
        }
        /// <summary>
        /// Unlike the failure handlers, this one stays subscribed, so every completion the queue
        /// raises logs an analytics event and is forwarded.
        /// </summary>
        private void DependencyQueueOnQueueCompleted(DependencyQueue<InitializeErrorInfo> obj) {
            GameAnalytics.NewDesignEvent($"{Services.Stats.Process.ZeroInit.GetStringValue()}:complete");
            QueueCompleted?.Invoke();
        }

        private void AddTasks() {
            var initializeMultiplayerServiceTask = CreateTask<InitializeMultiplayerServiceTask>();
            _dependencyQueue.AddTask(initializeMultiplayerServiceTask);
            var checkVersionTask = CreateTask<CheckVersionTask>();
            _dependencyQueue.AddTask(checkVersionTask);
            
            var initUserTask = CreateTask<InitUserTask>();
            _dependencyQueue.AddTask(initUserTask);
            var initSessionTask = CreateTask<InitSessionTask>();
            _dependencyQueue.AddTask(initSessionTask);
            var initializeDefinitionsTask = CreateTask<InitializeDefinitionsTask>();
            _dependencyQueue.AddTask(initializeDefinitionsTask);
            var initializeBundleServiceTask = CreateTask<InitializeBundleServiceTask>();
            _dependencyQueue.AddTask(initializeBundleServiceTask);
            var getCharacterIdTask = CreateTask<GetCharacterIdTask>();
            _dependencyQueue.AddTask(getCharacterIdTask);
            var initializeUserOptions = CreateTask<InitializeUserOptions>();
            _dependencyQueue.AddTask(initializeUserOptions);
            var resetDanceSessionTask = CreateTask<ResetDanceSessionTask>();
            _dependencyQueue.AddTask(resetDanceSessionTask);
            var initializeTutorialStorageTask = CreateTask<InitializeTutorialStorageTask>();
            _dependencyQueue.AddTask(initializeTutorialStorageTask);
            
            // The links form a tree rooted at the version check. initUser links to it, and
            // initSession links to initUser. Definitions, character id and tutorial storage link
            // to initSession. Multiplayer and the dance-session reset link to character id. The
            // bundle and user-options tasks are added with no link.
            _dependencyQueue.SetDependency(initUserTask, checkVersionTask);
            _dependencyQueue.SetDependency(initSessionTask, initUserTask);
            _dependencyQueue.SetDependency(initializeDefinitionsTask, initSessionTask);
            _dependencyQueue.SetDependency(getCharacterIdTask, initSessionTask);
            _dependencyQueue.SetDependency(initializeMultiplayerServiceTask, getCharacterIdTask);
            _dependencyQueue.SetDependency(resetDanceSessionTask, getCharacterIdTask);
            _dependencyQueue.SetDependency(initializeTutorialStorageTask, initSessionTask);
        }

        /// <summary>
        /// Tasks are created with new rather than resolved from the container, so Inject is needed
        /// to fill their injected members before the queue runs them.
        /// </summary>
        private IInitializeTask<InitializeErrorInfo> CreateTask<T>() where T : class, IInitializeTask<InitializeErrorInfo>, new() {
            var task = new T();
            _diContainer.Inject(task);
            return task;
        }
    }
}
