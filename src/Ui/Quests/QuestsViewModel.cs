/*
 * Relays quest changes to QuestsView and sorts the quest list for display. After injection it
 * subscribes to the quest manager, the event manager and the location service. Quest additions and
 * removals are forwarded one by one, while a reinit, leaving or joining an event, and a location
 * load all become a single RedrawRequired. OnBeforeViewClosed removes the same subscriptions. The
 * Quests property sorts lazily, so each enumeration re-reads the current event and location state.
 */
using System.Collections.Generic;
using System.Linq;
using Services;
using Services.Events;
using Services.Localization;
using Services.Location;
using Services.Network.Responses;
using Services.Quests;
using Services.Quests.Data;
using Ui.Base;
using UnityEngine;
using Zenject;
using SocketEventsData = Services.Quests.SocketEventsData;

namespace Ui.Quests {
    public class QuestsViewModel : AViewModel
    {
        #region Inject
        [Inject] private QuestsManager _questsManager;
        [Inject] private EventManager _eventManager;
        [Inject] private LocationService _locationService;
        [Inject] private global::Services.Localization.ILocalizationService _localizationService;
        #endregion
        /// <summary>
        /// Empty default delegates let these events be raised without null checks, even when no
        /// view is subscribed.
        /// </summary>
        public event System.Action RedrawRequired = () => { };
        public event System.Action<Quest> QuestAdded = quest => { };
        public event System.Action<Quest> QuestRemoved = quest => { };

        protected override void OnPostInject()
        {
            _questsManager.QuestAdded += OnQuestAdded;
            _questsManager.QuestRemoved += OnQuestRemoved;
            _questsManager.Reinited += OnSomethingHappened;
            _eventManager.CurrentEventLeft += OnSomethingHappened;
            _eventManager.EventJoined += OnEventJoined;
            _locationService.LocationLoaded += OnSomethingHappened;
        }

        private void OnSomethingHappened()
        {
            RedrawRequired();
        }

        private void OnQuestAdded(Quest quest)
        {
            QuestAdded(quest);
        }

        private void OnQuestRemoved(Quest quest)
        {
            QuestRemoved(quest);
        }

        /// <summary>
        /// The joined event's data is ignored; joining only triggers a redraw, like the other state
        /// changes.
        /// </summary>
        private void OnEventJoined(GetEventsResponse.Event @event)
        {
            RedrawRequired();
        }

        public IEnumerable<Quest> Quests
        {
            get
            {
                // Sort keys in order: type priority (higher first, depending on whether an event
                // is joined); quests without a stage matching the current location type before
                // those with one, since false sorts before true; non-special before special;
                // untimed before timed, where timed means the quest or any stage has a Duration;
                // fewer successful stages; newer StartTime; lower level; more stages; then
                // translated title. For example, of two quests tied on priority, the one with no
                // current-location stage lists first.
                return _questsManager.Quests
                    .OrderByDescending(quest => PriorityGetter.Priority(quest.QuestData.Def.QuestType, _eventManager.InEvent))
                    .ThenBy(quest => quest
                        .QuestData
                        .StagesData
                        .Any(stage => stage.Def.LocationType == _locationService.CurrentLocationSpecifier.Type))
                    .ThenBy(quest => quest.QuestData.Def.IsSpecial)
                    .ThenBy(quest =>
                        quest.QuestData.Def.Duration != null || quest.Stages.Any(stage => stage.StageData.Def.Duration != null))
                    .ThenBy(quest => quest.Stages.Count(stage => stage.StageData.Status == SocketEventsData.Status.Success))
                    .ThenByDescending(quest => quest.QuestData.StartTime)
                    .ThenBy(quest => quest.QuestData.Def.Level)
                    .ThenByDescending(quest => quest.Stages.Count)
                    .ThenBy(quest => _localizationService.Translate(quest.QuestData.Def.Title));
            }
        }

        protected override void OnBeforeViewClosed()
        {
            _questsManager.QuestAdded -= OnQuestAdded;
            _questsManager.QuestRemoved -= OnQuestRemoved;
            _questsManager.Reinited -= OnSomethingHappened;
            _eventManager.CurrentEventLeft -= OnSomethingHappened;
            _eventManager.EventJoined -= OnEventJoined;
            _locationService.LocationLoaded -= OnSomethingHappened;
        }
    }
}
