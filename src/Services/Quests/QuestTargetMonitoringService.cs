/*
 * Tracks whether each quest target, an action type plus a target string, is currently wanted by
 * some quest stage. It turns QuestsManager events into QuestTargetState messages on a private
 * event wrapped by EventMapper and keyed by QuestTargetId. New quests, reinit and stage changes
 * report each stage's IsFirstActiveStage, and a disconnect reports every target as inactive.
 * IsActive answers the same question on demand by scanning the current quests.
 */
namespace Services.Quests
{
    using System.Linq;
    using Network;
    using Services.Quests.Data;
    using Services.Quests.SocketEventsData;
    using Utils;

    public class QuestTargetMonitoringService
    {
        private readonly QuestsManager _questsManager;
        private readonly MultiplayerService _multiplayerService;
        private readonly MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
        public readonly EventMapper<QuestTargetState, QuestTargetId> EventMapper;
        
        public QuestTargetMonitoringService(QuestsManager questsManager, MultiplayerService multiplayerService, MainSceneIsGoingToDestroySignal mainSceneIsGoingToDestroySignal)
        {
            _questsManager = questsManager;
            _multiplayerService = multiplayerService;
            _mainSceneIsGoingToDestroySignal = mainSceneIsGoingToDestroySignal;
            // Field initializers run before the constructor body, so _targetStateChanged already
            // holds its empty handler when it is passed by ref. The mapper keys states by
            // QuestTargetId using value comparison.
            EventMapper = new EventMapper<QuestTargetState, QuestTargetId>(ref _targetStateChanged, state => state.QuestTargetId, new QuestTargetIdComparer());
            Subscribe();
        }

        private event System.Action<QuestTargetState> _targetStateChanged = _ => { };

        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _questsManager.QuestAdded += QuestsManagerOnQuestAdded;
            _questsManager.Reinited += QuestsManagerOnReinited;
            _questsManager.StageStateChanged += QuestsManagerOnStageStateChanged;
            _multiplayerService.Disconnected += MultiplayerServiceOnDisconnected;
        }
        
        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _questsManager.QuestAdded -= QuestsManagerOnQuestAdded;
            _questsManager.Reinited -= QuestsManagerOnReinited;
            _questsManager.StageStateChanged -= QuestsManagerOnStageStateChanged;
            _multiplayerService.Disconnected -= MultiplayerServiceOnDisconnected;
        }
        
        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        private void QuestsManagerOnStageStateChanged(Stage stage1)
        {
            Invoke(stage1, s => s.IsFirstActiveStage);
        }

        private void QuestsManagerOnQuestAdded(Quest quest)
        {
            foreach (var stage in quest.Stages)
            {
                Invoke(stage, s => s.IsFirstActiveStage);
            }
        }

        private void QuestsManagerOnReinited()
        {
            foreach (var quest in _questsManager.Quests)
            {
                foreach (var stage in quest.Stages)
                {
                    Invoke(stage, s => s.IsFirstActiveStage);
                }
            }
        }

        /// <summary>
        /// Reports false for every target of every stage without changing any stage data.
        /// </summary>
        private void MultiplayerServiceOnDisconnected()
        {
            foreach (var quest in _questsManager.Quests)
            {
                foreach (var stage in quest.Stages)
                {
                    Invoke(stage, _ => false);
                }
            }
        }

        /// <summary>
        /// Emits one state per listed action target, or a single state with an empty Target when
        /// the stage lists none; this matches how IsActive treats target-less stages. Example:
        /// ActionTarget [a, b] emits (type, a) and (type, b), while an empty list emits (type, "").
        /// </summary>
        private void Invoke(Stage stage, System.Func<Stage, bool> stageStatusResolver)
        {
            if (!stage.StageData.Def.ActionTarget.Any())
            {
                var targetProgress = new QuestTargetState(new QuestTargetId(stage.StageData.Def.ActionType, string.Empty), stageStatusResolver(stage));
                _targetStateChanged(targetProgress);
                return;
            }
            stage.StageData.Def.ActionTarget.ForEach(it =>
            {
                var targetProgress = new QuestTargetState(new QuestTargetId(stage.StageData.Def.ActionType, it), stageStatusResolver(stage));
                _targetStateChanged(targetProgress);
            });
        }

        /// <summary>
        /// True if any quest has a stage that is its first active stage and has the same action
        /// type. That stage must also either list the target, or list no targets while the queried
        /// Target is empty.
        /// </summary>
        public bool IsActive(QuestTargetId questTargetId)
        {
            return _questsManager.Quests.Any(quest => 
                quest.Stages.Any(stage => 
                    stage.IsFirstActiveStage && 
                    stage.StageData.Def.ActionType == questTargetId.ActionType && 
                    ( stage.StageData.Def.ActionTarget.Contains(questTargetId.Target) ||  
                      (stage.StageData.Def.ActionTarget.Any() == false && questTargetId.Target == string.Empty) )));
        }
    }

    /// <summary>
    /// Payload of _targetStateChanged: which target it is and whether a stage currently wants it.
    /// </summary>
    public class QuestTargetState
    {
        public QuestTargetId QuestTargetId;

        public QuestTargetState(QuestTargetId questTargetId, bool isActive)
        {
            QuestTargetId = questTargetId;
            IsActive = isActive;
        }

        public bool IsActive;
    }
}
