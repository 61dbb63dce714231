/*
 * Holds the client's quest list: Init builds Quest objects from a server response, and multiplayer
 * events add or remove quests afterwards. It forwards the quest lifecycle as QuestAdded,
 * QuestRemoved and QuestPassed events, and keeps the passed quest ids and locker data for lookups.
 * Every quest it holds has its DataChanged subscribed and is cleaned on removal or Uninit.
 */
namespace Services.Quests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DG.Tweening;
    using Initialization;
    using Network;
    using Services.Quests.Data;
    using SocketEventsData;
    using Stats;
    using Zenject;

    public class QuestsManager : AReinitableService<InitQuestsTask>
    {
        [Inject] private StatService _statService;
        [Inject] private Quest.Factory _questFactory;
        [Inject] private QuestsNotificator _questsNotificator;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private QuestViewedService _questViewedService;
        [Inject] private global::Services.Network.MultiplayerService _multiplayerService;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
        
        /// <summary>
        /// Null until Init runs, so IsQuestPassed and OnQuestDataChanged need Init to have run
        /// first.
        /// </summary>
        private List<string> _passedQuests;
        private List<QuestLockerData> _questLockersData;
        
        public event Action<Quest> QuestAdded = quest => { };
        public event Action<Quest> QuestRemoved = quest => { };
        public event Action<Quest> QuestPassed = quest => { };
        public event Action<Stage> StageStateChanged = _ => {};

        public void NotifyStageStateChanged(Stage stage)
        {
            StageStateChanged(stage);
        }
        
        private List<Quest> _quests = new List<Quest>();

        public IEnumerable<Quest> Quests => _quests;

        /// <summary>
        /// First throws InvalidOperationException when no locker matches the id, and also throws
        /// before Init.
        /// </summary>
        public QuestLockerData GetQuestLockerData(string questId)
        {
            return _questLockersData.First(it => it.Id == questId);
        }

        public bool IsQuestPassed(string id) => _passedQuests.Any(it => it == id);

        [Inject]
        private void OnPostInject()
        {
          Subscribe();
        }

        private void Subscribe()
        {
          _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
          _multiplayerService.QuestRemoved += MultiplayerServiceOnQuestRemoved;
          _multiplayerService.QuestAdded += MultiplayerServiceOnQuestAdded;
        }

        private void Unsubscribe()
        {
          _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
          _multiplayerService.QuestRemoved -= MultiplayerServiceOnQuestRemoved;
          _multiplayerService.QuestAdded -= MultiplayerServiceOnQuestAdded;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
          Unsubscribe();
        }
        
        /// <summary>
        /// Calls the base Init first, then replaces the quest list. Lockers and passed ids are kept
        /// as given, so later additions in OnQuestDataChanged go into the same FinishedQuests list
        /// object.
        /// </summary>
        public void Init(global::Network.Responses.GetQuestsResponse.GetQuestsResponseData questsData, List<QuestLockerData> lockersData)
        {
            Init();
            _questLockersData = lockersData;
            _quests = questsData.Quests.Select(it => _questFactory.Create(it))
              .ToList();
            _quests.ForEach(SubscribeQuestChanges);
            _passedQuests = questsData.FinishedQuests;
        }

        /// <summary>
        /// Each quest is unsubscribed and cleaned before the list is cleared. Passed ids and
        /// lockers stay until the next Init.
        /// </summary>
        protected override void Uninit()
        {
          foreach (var quest in _quests)
          {
            UnubscribeQuestChanges(quest);
            quest.Clean();
          }

          _quests.Clear();
        }

        private void SubscribeQuestChanges(Quest quest)
        {
            quest.DataChanged += OnQuestDataChanged;
        }

        private void UnubscribeQuestChanges(Quest quest)
        {
            quest.DataChanged -= OnQuestDataChanged;
        }

        /// <summary>
        /// Only Success counts: the definition QId is appended without a duplicate check, and
        /// QuestPassed is raised. Failed and other statuses are ignored.
        /// </summary>
        private void OnQuestDataChanged(Quest quest)
        {
            if (quest.QuestData.Status == Status.Success)
            {
                _passedQuests.Add(quest.QuestData.Def.QId);
                QuestPassed(quest);
            }
        }

        /// <summary>
        /// Order per quest: show the added notification, add the quest to the list, subscribe, and
        /// raise QuestAdded so QuestTargetMonitoringService reports the new stages. Then record the
        /// stat and mark the quest as new.
        /// </summary>
        private void MultiplayerServiceOnQuestAdded(QuestsAdded questsData)
        {
          foreach (var questData in questsData.Quests)
          {
            var quest = _questFactory.Create(questData);
            _questsNotificator.Notify(quest, QuestsNotificator.QuestNotificationType.QuestAdded);
            _quests.Add(quest);
            SubscribeQuestChanges(quest);
            QuestAdded(quest);
            _statService.TrackQuestReceived(questData.Def.QId, _characterStateService.CharacterStatsModel.Level);
            _questViewedService.SetQuestNew(questData.Def.QId);
          }
        }

        /// <summary>
        /// Looks up the quest by instance Id, not definition QId, and throws KeyNotFoundException
        /// for an unknown id. QuestRemoved is raised last so QuestsNotificator can hide that
        /// quest's notifications.
        /// </summary>
        private void MultiplayerServiceOnQuestRemoved(QuestRemoved questRemoved)
        {
          var quest = _quests.FirstOrDefault(it => it.QuestData.Id == questRemoved.Id);
          if (quest == null) throw new KeyNotFoundException("Quest not found.");
          quest.Clean();
          _quests.Remove(quest);
          UnubscribeQuestChanges(quest);
          QuestRemoved(quest);
        }
    }
  
}
