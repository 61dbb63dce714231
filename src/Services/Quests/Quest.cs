/*
 * Models one quest: a Zenject factory builds it from a QuestData, it creates a Stage per stage
 * record and totals fixed and optional rewards once. While alive it listens for server status
 * changes for its id. A change stores the status, raises DataChanged, stops the update trigger,
 * records a stat and shows a completed or failed notification. Clean must be called when the quest
 * is dropped.
 */
namespace Services.Quests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Data;
    using Events;
    using Network;
    using Network.Responses;
    using Network.Responses.MultiplayerService;
    using SocketEventsData;
    using Stats;
    using Utils;
    using Zenject;

    public class Quest
    {
      /// <summary>
      /// Fixed sums the rewards that are always granted; Optional sums the rewards of stages marked
      /// optional.
      /// </summary>
      public class RewardsData
      {
        public CharacterLevelChangedResponse.Rewards Fixed;
        public CharacterLevelChangedResponse.Rewards Optional;
      }
      public event Action<Quest> DataChanged = _ => { };
      public QuestData QuestData;
      public List<Stage> Stages;
      public RewardsData Rewards { get; private set; }

      public bool IsActiveStagesLeft => Stages.Any(x => x.StageData.Status == SocketEventsData.Status.Active);
      
      [Inject] private EventManager _eventManager;
      [Inject] private CharacterStateService _characterStateService;
      [Inject] private Stage.Factory _stageFactory;
      [Inject] private MultiplayerService _multiplayerService;
      [Inject] private INetworkService _networkService;
      [Inject] private QuestsNotificator _questsNotificator;
      [Inject] private QuestViewedService _questViewedService;
      [Inject] private StatService _statService;
      [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
      
      private readonly UpdateTrigger _updateTrigger = new UpdateTrigger();
      
      /// <summary>
      /// Runs on injection with the data passed to Factory.Create. Stages are built before
      /// SetRewards because the rewards are read from them.
      /// </summary>
      [Inject]
      private void Init(QuestData questData)
      {
        QuestData = questData;
        Stages = QuestData.StagesData.Select(it => _stageFactory.Create(this, it)).ToList();

        Subscribe();

        // The update trigger starts only for active quests; its callback calls
        // TriggerQuestForUpdate with this quest's id.
        if(QuestData.Status == Status.Active) {
          _updateTrigger.TryStart(QuestData.StartTime, QuestData.Def.Duration, () => _networkService.TriggerQuestForUpdate(questData.Id));
        }
        
        SetRewards();
      }
      
      private void Subscribe()
      {
        _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
        _multiplayerService.QuestStatusChangedMapper.Subscribe(QuestData.Id, OnQuestStatusChanged);
      }

      private void Unsubscribe()
      {
        _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
        _multiplayerService.QuestStatusChangedMapper.Unsubscribe(QuestData.Id, OnQuestStatusChanged);
      }

      private void MainSceneIsGoingToDestroySignalListener()
      {
        Unsubscribe();
      }
      
      /// <summary>
      /// Both totals start empty and grow through the Rewards + operator. Stages without rewards
      /// are skipped, and each of the rest goes into Optional or Fixed by its Optional flag.
      /// </summary>
      private void SetRewards()
      {
        Rewards = new RewardsData
        {
          Fixed = new CharacterLevelChangedResponse.Rewards(),
          Optional = new CharacterLevelChangedResponse.Rewards()
        };

        Rewards.Fixed += FixedQuestRewards;

        foreach (var stage in Stages)
        {
          if (stage.StageData.Def.Rewards == null) continue;

          if (stage.StageData.Def.Optional)
          {
            Rewards.Optional += stage.StageData.Def.Rewards;
          }
          else
          {
            Rewards.Fixed += stage.StageData.Def.Rewards;
          }
        }
      }

      /// <summary>
      /// QuestsManager calls this when the quest is removed and on Uninit.
      /// </summary>
      public void Clean()
      {
        Unsubscribe();
        Stages.ForEach(it => it.Clean());
        _updateTrigger.Stop();
      }

      private void OnQuestStatusChanged(QuestStatusChanged questStatusChanged)
      {
        // The status is stored before DataChanged is raised, so QuestsManager sees Success and
        // records the quest as passed before the notification below is shown.
        QuestData.Status = questStatusChanged.Status;
        
        _questViewedService.SetQuestNew(QuestData.Def.QId);
        
        DataChanged.Invoke(this);
        _updateTrigger.Stop();
        _statService.TrackQuestCompleted(QuestData.Def.QId, QuestData.Status, _characterStateService.CharacterStatsModel.Level);
        switch (QuestData.Status)
        {
          case SocketEventsData.Status.Failed:
            _questsNotificator.Notify(this,QuestsNotificator.QuestNotificationType.QuestFailed);
            break;
          case SocketEventsData.Status.Success:
            _questsNotificator.Notify(this,QuestsNotificator.QuestNotificationType.QuestCompleted);
            break;
          // Any status other than Failed or Success throws here, after it was already stored and
          // DataChanged was raised.
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      /// <summary>
      /// Created and Auto quests get experience of one eighth of the join price, rounded to a
      /// multiple of 5, plus the definition rewards. Example: price 100 gives 12.5, truncated to
      /// 12, rounded to 10; price 104 gives 13, rounded to 15. Other quest types get the definition
      /// rewards as they are.
      /// </summary>
      private CharacterLevelChangedResponse.Rewards FixedQuestRewards {
        get {
          if (QuestData.Def.QuestType == QuestType.Created || QuestData.Def.QuestType == QuestType.Auto) {
            var rewards = new CharacterLevelChangedResponse.Rewards();
            rewards.experience = Round(QuestData.JoinPrice.Value / 8f, 5, RoundType.Default);
            rewards += QuestData.Def.Rewards;

            return rewards;
          }
           
          return QuestData.Def.Rewards;
        }
      }

      private enum RoundType
      {
        Up,
        Default
      }
      
      /// <summary>
      /// Truncates to int, then rounds to a multiple of K. Up goes to the next multiple (12 with K
      /// 5 gives 15). Default picks the nearer multiple, and the larger one on a tie. K must not be
      /// zero.
      /// </summary>
      private int Round(float value, int K, RoundType roundType)
      {
        var newValue = (int) value;
        switch (roundType) {
          case RoundType.Up:
            return newValue % K != 0 ? newValue - newValue % K + K : newValue;
          case RoundType.Default: {
            if (newValue % K == 0)
            {
              return newValue;
            }

            var less = newValue - newValue % K;
            var more = newValue - newValue % K + K;
            return Math.Abs(newValue - less) >= Math.Abs(newValue - more) ? more : less;
          }
          default:
            throw new ArgumentOutOfRangeException(nameof(roundType), roundType, null);
        }
      }

      /// <summary>
      /// Only sends QuestDone for this quest's id; no local state changes here.
      /// </summary>
      public void CollectReward()
      {
        _networkService.QuestDone(QuestData.Id);
      }

      public class Factory : PlaceholderFactory<QuestData, Quest>
      {
      }
    }
}
