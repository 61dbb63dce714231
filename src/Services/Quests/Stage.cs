/*
 * Tracks one quest stage on the client. Stage.Factory builds it with its Quest and StageData, and
 * Init picks a stage checker by action type, starts an update timer while the stage is active and
 * subscribes to server updates keyed by the (quest id, stage id) pair. OnStageStatusChanged copies
 * the server's status, counter and skip price into StageData, switches the checker on or off,
 * sends stats and notifications, and raises DataChanged. Clean, or the main scene being destroyed,
 * removes the subscriptions; Clean also stops the timer and cleans the checker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Newtonsoft.Json;
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using Services.Quests.Data;
using Services.Quests.SocketEventsData;
using Services.Quests.StageCheckers;
using Services.Stats;
using Ui.Mainscreen;
using UnityEngine;
using Utils;
using Utils.Network;
using Zenject;

namespace Services.Quests
{
    public class Stage
    {
        [Inject] private StageCheckerFactory            _stageCheckerFactory;
        [Inject] private QuestsManager                  _questsManager;
        [Inject] private LocationService                _locationService;
        [Inject] private MultiplayerService             _multiplayerService;
        [Inject] private INetworkService                _networkService;
        [Inject] private BuyForGameCurrencyService      _buyForGameCurrencyService;
        [Inject] private ContextMessageManager          _contextMessageManager;
        [Inject] private QuestsNotificator              _questsNotificator;
        [Inject] private StatService                    _statService;
        [Inject] private CharacterStateService          _characterStateService;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        public event Action<Stage> DataChanged = a => { };

        public Data.StageData StageData;
        
        /// <summary>
        /// Null when the factory has no checker for the action type, so every use is null-checked.
        /// </summary>
        private AStageChecker _stageChecker;

        private readonly UpdateTrigger _updateTrigger = new UpdateTrigger();

        private Quest _quest;

        public LocationSpecifier LocationTarget
        {
            get
            {
                switch (StageData.Def.ActionType)
                {
                    case ActionType.GOTO_EXCECT_LOCATION:
                        // First() throws if ActionTarget is empty.
                        return new LocationSpecifier(StageData.Def.ActionTarget.First(), 0);
                    case ActionType.GO_HOME:
                        return new LocationSpecifier(_locationService.LocationsList.Home, _characterStateService.CharacterId);
                     default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Skipping needs a skipable, active, non-negative stage in a quest that is itself active.
        /// </summary>
        public bool Skipable => StageData.Def.Skipable && StageData.Status == Status.Active && !StageData.Def.Negative && _quest.QuestData.Status == SocketEventsData.Status.Active;

        private KeyValuePair<int, string> _id;
        public KeyValuePair<int, string> Id
        {
            get
            {
                // Cached like StageStateChanged.Id, so both sides produce the same key for the
                // mapper.
                if (_id.Equals(default(KeyValuePair<int, string>)))
                    _id = new KeyValuePair<int, string>(_quest.QuestData.Id, StageData.Def.Id);
                
                return _id;
            }
        }

        [Inject]
        private void Init(Quest quest, Data.StageData stageData)
        {
            _quest = quest;
            
            StageData = stageData;

            _stageChecker = _stageCheckerFactory.Create(StageData.Def.ActionType, StageData.Def.ActionTarget,
                stageData.Def.LocationType);
            
            SetCheckerActivity();
            
            Subscribe();
            
            // The timer runs only for an active stage; when it fires it asks the server to update
            // this stage.
            if (StageData.Status == Status.Active)
                _updateTrigger.TryStart(StageData.StartTime, StageData.Def.Duration,
                    () => _networkService.TriggerStageForUpdate(_quest.QuestData.Id, stageData.Def.Id));
        }

        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            // Handlers are keyed by Id, so only updates for this quest and stage reach
            // OnStageStatusChanged.
            _multiplayerService.StageStateChangedMapper.Subscribe(Id, OnStageStatusChanged);
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.StageStateChangedMapper.Unsubscribe(Id, OnStageStatusChanged);
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        private void SetCheckerActivity()
        {
            // This only turns the checker on; turning it off happens in OnStageStatusChanged.
            if (_stageChecker != null && StageData.Status == Status.Active)
            {
                _stageChecker.Active = true;
            }
        }

        public void Clean()
        {
            _updateTrigger.Stop();
            Unsubscribe();
            // The checker may be null when the action type has no mapping.
            _stageChecker?.Clean();
        }

        private void OnStageStatusChanged(SocketEventsData.StageStateChanged stageStateChanged)
        {
            if (StageData.Status != stageStateChanged.Status)
            {
                // The checker reports actions only while the new status is Active.
                if (_stageChecker != null)
                    _stageChecker.Active = stageStateChanged.Status == SocketEventsData.Status.Active;
            
                // Stats are sent for every status change and carry the new status and the
                // character's current level.
                _statService.TrackQuestStageCompleted(_quest.QuestData.Def.QId, StageData.Def.Id, stageStateChanged.Status, _characterStateService.CharacterStatsModel.Level);
                
                StageData.Status = stageStateChanged.Status;
                // The timer is stopped on any status change and is not started again here, even
                // for a change back to Active.
                _updateTrigger.Stop();

                // IsActiveStagesLeft is read after the status is stored, so a change that leaves
                // no active stage sends no stage notice.
                if (StageData.Status == SocketEventsData.Status.Failed && _quest.IsActiveStagesLeft)
                {
                    _questsNotificator.Notify(_quest, QuestsNotificator.QuestNotificationType.StageFailed);
                }

                if (StageData.Status == SocketEventsData.Status.Success && _quest.IsActiveStagesLeft)
                {
                    _questsNotificator.Notify(_quest, QuestsNotificator.QuestNotificationType.StageCompleted);
                }
            }

            if (StageData.Counter != stageStateChanged.CounterValue)
            {
                // Half notice fires only when the counter reaches or crosses the midpoint of MaxCounterValue.
                // With a max of 10 the midpoint is 5: going from 4 to 6 notifies, going from 5 to
                // 6 does not.
                if (StageData.Counter < StageData.Def.MaxCounterValue / 2 && stageStateChanged.CounterValue >= StageData.Def.MaxCounterValue / 2 && StageData.Status != SocketEventsData.Status.Success)
                {
                    // The Success check reads the status already updated above, so an update that
                    // completes the stage does not also send the half notice; odd maxima round
                    // down, so a max of 5 gives a midpoint of 2.
                    _questsNotificator.Notify(_quest, QuestsNotificator.QuestNotificationType.StageHalf);
                }
                
                StageData.Counter = stageStateChanged.CounterValue;
            }

            // The skip price is copied on every update, even when status and counter are
            // unchanged.
            StageData.SkipPrice = stageStateChanged.SkipPrice;
            
            SetCheckerActivity();
            
            DataChanged(this);
            // Every stage of the quest is reported to the manager, because a change here can alter
            // shared values such as IsFirstActiveStage on its siblings.
            _quest.Stages.ForEach(it => _questsManager.NotifyStageStateChanged(it));
        }

        public void Skip()
        {
            // Negative and non-active stages get a neutral message and no purchase.
            if (StageData.Def.Negative)
            {
                _contextMessageManager.ShowNeutral("Нельзя скипнуть негативное (ъ)");
                return;
            }
            
            if (StageData.Status != Status.Active)
            {
                _contextMessageManager.ShowNeutral("Можно скипнуть только активное (ъ)");
                return;
            }

            // The skip request goes out only after the hard-currency purchase succeeds; the local
            // status is not changed here and changes only when OnStageStatusChanged gets an
            // update.
            _buyForGameCurrencyService.BuyForHardCurrency(StageData.SkipPrice,
                () => { _networkService.SkipQuestStage(_quest.QuestData.Id, StageData.Def.Id); }, null);
        }

        public bool IsFirstActiveStage =>
            StageData.Status == Status.Active && _quest.Stages.Where(stage => stage.StageData.Status == Status.Active).Select(stage => stage.StageData.Def.Order)
                .Min() == StageData.Def.Order;

        /// <summary>
        /// Zenject factory; its Quest and StageData arguments are passed to Init.
        /// </summary>
        public class Factory : PlaceholderFactory<Quest, Data.StageData, Stage>
        {
            
        }
    }
}
