/*
 * Keeps the list of multiplayer events, the one the local character is in, and that event's
 * participants in step with push messages from the multiplayer service and with the player's own
 * create, join and leave requests. Init loads the starting state and subscribes the handlers, and
 * the main-scene destroy signal unsubscribes them. Join and create first charge currency. Their
 * purchase callbacks, like leaving, go through TryToPerformAction, which shows a yes/no leave
 * dialog while the player is in an event. Each network request attaches Completed and Failed
 * handlers, and whichever runs detaches both. Joining and creating your own event end by loading
 * participants, after which EventJoined fires and the event's location is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Initialization.Network;
using Services.Dialogs;
using Services.Location;
using Services.Localization;
using Services.Network;
using Services.Network.Responses;
using Services.Network.Responses.MultiplayerService;
using UnityEngine;
using Ui;
using Ui.Base;
using Ui.Mainscreen;
using Ui.YesNoDialog;
using Utils.Network;
using Zenject;
using Event = Services.Network.Responses.GetEventsResponse.Event;
using EventParticipant = Services.Network.Responses.GetEventParticipantsResponse.EventParticipant;
using EventPriceDefinition = Services.Network.Responses.GetEventsPricingConfigResponse.EventPriceDefinition;


namespace Services.Events
{
    /// <summary>
    /// CurrentEvent is only ever assigned null or an element looked up in, or just added to,
    /// Events.
    /// </summary>
    public class EventManager : AReinitableService<InitEventManagerTask>
    {
        /// <summary>
        /// Null means the character is in no event; InEvent and every current-event check derive
        /// from this.
        /// </summary>
        public Event CurrentEvent { get; private set; }
        public List<Event> Events { get; private set; }
        /// <summary>
        /// MinLevelToCreateEvent dereferences this, so it must be set (Init does so) before that
        /// property is read.
        /// </summary>
        public EventPriceDefinition EventPriceDefinition { get; set; }
        /// <summary>
        /// Every event starts with an empty delegate so the handlers can invoke them without a null
        /// check when nobody has subscribed.
        /// </summary>
        public event Action<Event> EventCreated = delegate { };
        public event Action<Event> EventStarted = delegate { };
        public event Action<Event> CurrentEventStarted = delegate { };
        public event Action<Event> EventJoined = delegate { };
        /// <summary>
        /// Carries no event because every place that raises it has already cleared CurrentEvent.
        /// </summary>
        public event Action CurrentEventLeft = delegate { };
        public event Action<Event> EventEnded = delegate { };
        public event Action<Event> CurrentEventEnded = delegate { };
        /// <summary>
        /// Raised only for joins and leaves of the current event; other events just get their
        /// PlayersCount adjusted.
        /// </summary>
        public event Action<EventParticipant> CharacterJoinedToCurrentEvent = delegate { };
        public event Action<EventParticipant> CharacterLeftFromCurrentEvent = delegate { };

        public bool InEvent
        {
            get { return CurrentEvent != null; }
        }

        /// <summary>
        /// Holds participants of the current event only: empty after Init without a current event,
        /// replaced by the server list after a join, edited by OnEventJoined and OnEventLeft, and
        /// null after Uninit.
        /// </summary>
        public List<EventParticipant> EventParticipants { get; private set; }

        public int MinLevelToCreateEvent
        {
            get { return EventPriceDefinition.level_limit; }
        }

        [Inject] private INetworkService _networkService;
        [Inject] private MultiplayerService _multiplayerService;
        [Inject] private UiManager _uiManager;
        [Inject] private LocationService _locationService;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private BuyForGameCurrencyService _buyForGameCurrencyService;
        [Inject] private ImageManager _imageManager;
        [Inject] private ILocalizationService _localizationService;
        [Inject] private LocalNotificationsService _localNotificationsService;
        [Inject] private ContextMessageManager _contextMessageManager;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
        
        /// <summary>
        /// Last id passed to EventJoiner; OnJoinEventCompleted reads it, so if two joins overlap,
        /// the completion uses the later id.
        /// </summary>
        private int _eventToJoinId;

        /// <summary>
        /// False only when the current event is at a "home" location owned by the local character;
        /// with no current event, or someone else's home, it stays true.
        /// </summary>
        public bool CanLeaveCurrentEvent
        {
            get
            {
                var canLeaveCurrentEvent = true;
                if (CurrentEvent != null && CurrentEvent.loc_type == "home" &&
                    CurrentEvent.owner_id == _characterStateService.CharacterId)
                {
                    canLeaveCurrentEvent = false;
                }

                return canLeaveCurrentEvent;
            }
        }

        /// <summary>
        /// Called once on each path through Init; Unsubscribe detaches exactly the same set of
        /// handlers.
        /// </summary>
        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);

            _locationService.LocationSwitcher.Launched += LocationSwitcherOnLaunched;
            _multiplayerService.EventCreated += OnEventCreated;
            _multiplayerService.EventUpdated += OnEventUpdated;
            _multiplayerService.EventStarted += OnEventStarted;
            _multiplayerService.EventJoined += OnEventJoined;
            _multiplayerService.EventLeft += OnEventLeft;
            _multiplayerService.EventEnded += OnEventEnded;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            
            _locationService.LocationSwitcher.Launched -= LocationSwitcherOnLaunched;
            _multiplayerService.EventCreated -= OnEventCreated;
            _multiplayerService.EventUpdated -= OnEventUpdated;
            _multiplayerService.EventStarted -= OnEventStarted;
            _multiplayerService.EventJoined -= OnEventJoined;
            _multiplayerService.EventLeft -= OnEventLeft;
            _multiplayerService.EventEnded -= OnEventEnded;
        }

        /// <summary>
        /// Once the main scene is being destroyed, no more location or multiplayer messages are
        /// handled here.
        /// </summary>
        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }
        
        /// <summary>
        /// Must run before any server message arrives, because every handler reads Events without a
        /// null check. If currenEventId names an event not in the list, the method subscribes and
        /// returns without a current event.
        /// </summary>
        public void Init(List<Event> events, EventPriceDefinition eventPriceDefinition, int? currenEventId, List<EventParticipant> eventParticipants)
        {
            Init();

            Events = events;
            EventPriceDefinition = eventPriceDefinition;
            // Starts empty so the participant handlers can search and add even when there is no
            // current event or the id was not found.
            EventParticipants = new List<EventParticipant>();
            if (currenEventId != null)
            {
                CurrentEvent = Events.FirstOrDefault(it => it.id == currenEventId.Value);
                if (CurrentEvent == null)
                {
                    Debug.LogErrorFormat("Failed to find event {0}", currenEventId.Value);
                    Subscribe();
                    return;
                }

                EventParticipants = eventParticipants;
                // Schedules a local push notification, delayed by LeftBeforeEndTimeSpan, to
                // announce the end of the event.
                _localNotificationsService.CreateNotification(CurrentEvent.LeftBeforeEndTimeSpan,
                    _localizationService.Translate("push_description_event_ended"));
            }

            Subscribe();
        
        }

        protected override void Uninit()
        {
            CurrentEvent = null;
            EventParticipants = null;
        }

        #region HOLD_ON_INTERRUPT

        /// <summary>
        /// While in an event, queues a step in the location switch that asks the player to leave;
        /// outside an event nothing is queued and the switch goes on unchanged.
        /// </summary>
        private void LocationSwitcherOnLaunched()
        {
            if (InEvent)
            {
                _locationService.LocationSwitcher.Add(() =>
                {
                    ShowEventLeaveDialog(OnLocationSwitchDialog);
                });
            }
        }

        private void OnLocationSwitchDialog(bool yesNo)
        {
            // On yes the event is cleared locally and CurrentEventLeft fires before the switch
            // resumes; no leave request is sent to the server on this path.
            if (yesNo)
            {
                CurrentEvent = null;
                CurrentEventLeft();
                _locationService.LocationSwitcher.Continue();
            }
            else
            {
                // On no the switch is cancelled and the player stays in the event.
                _locationService.LocationSwitcher.Interrupt();
            }
        }

        #endregion

        #region ON_MULTIPLAYER_MESSAGE_RECEIVED

        private void OnEventCreated(Event createdEvent)
        {
            // The event is in Events before EventCreated fires, so subscribers already find it in
            // the list.
            Events.Add(createdEvent);

            EventCreated(createdEvent);
            
            // When the local character owns the new event it becomes current and its PlayersCount
            // goes up by one for the owner, e.g. 0 to 1; loading participants then raises
            // EventJoined and shows the location.
            if (createdEvent.owner_id == _characterStateService.CharacterId)
            {
                CurrentEvent = createdEvent;
                CurrentEvent.PlayersCount += 1;
                GetEventParticipants(CurrentEvent.id);
            }
        }

        private void OnEventUpdated(EventUpdateResponse eventUpdateResponse)
        {
            Event eventData = Events.FirstOrDefault(@event => @event.id == eventUpdateResponse.eventData.eventId);
            if (eventData == null)
            {
                Debug.LogError(string.Format("Failed to update event with id {0}", eventUpdateResponse.eventData.eventId));
                return;
            }
            // Only the end time is taken from the update; all other fields stay as they were.
            eventData.EndTimeSpan = eventUpdateResponse.eventData.end_time;
        }

        private void OnEventStarted(EventData eventData)
        {
            var eventToStart = Events.FirstOrDefault(it => it.id == eventData.EventId);
            if (eventToStart == null)
            {
                Debug.LogErrorFormat("Failed to start event with id {0}", eventData.EventId);
                return;
            }

            eventToStart.end_ts = eventData.end_ts;
            eventToStart.IsStarted = true;

            // The current event gets CurrentEventStarted before the general EventStarted, and its
            // end notification is scheduled again now that end_ts is known.
            if (CurrentEvent != null && eventToStart.id == CurrentEvent.id)
            {
                CurrentEventStarted(eventToStart);
                _localNotificationsService.CreateNotification(CurrentEvent.LeftBeforeEndTimeSpan,
                    _localizationService.Translate("push_description_event_ended"));
            }

            EventStarted(eventToStart);
        }

        private void OnEventEnded(EventData eventData)
        {
            var eventToRemove = Events.FirstOrDefault(it => it.id == eventData.EventId);
            if (eventToRemove == null)
            {
                Debug.LogErrorFormat("Failed to remove event with id {0}", eventData.EventId);
                return;
            }

            // CurrentEventEnded fires while CurrentEvent is still set and the event is still in
            // Events; removal, clearing and the general EventEnded follow.
            if (CurrentEvent != null && eventToRemove.id == CurrentEvent.id)
            {
                CurrentEventEnded(eventToRemove);
            }

            Events.Remove(eventToRemove);
            // Reference comparison, which holds because CurrentEvent is always an element of
            // Events.
            if (CurrentEvent == eventToRemove)
            {
                CurrentEvent = null;
            }

            EventEnded(eventToRemove);
        }

        #endregion

        #region LEAVING_EVENTS

        public void LeaveEvent()
        {
            // In an event, the leave dialog must be confirmed first; otherwise EventLeaver runs at
            // once.
            TryToPerformAction(EventLeaver);
        }

        private void EventLeaver()
        {
            // CurrentEvent is cleared before the request is sent, so the local state stays out of
            // the event even if the request fails; failure is only logged.
            CurrentEvent = null;
            var loader = _networkService.LeaveEvent();
            loader.Completed += LeaveEventCompleted;
            loader.Failed += LeaveEventFailed;
        }

        private void LeaveEventFailed(UrlLoader<OkResponse> loader, string s)
        {
            loader.Completed -= LeaveEventCompleted;
            loader.Failed -= LeaveEventFailed;
            Debug.LogErrorFormat("Leave event failed {0}", s);
        }

        private void LeaveEventCompleted(UrlLoader<OkResponse> loader)
        {
            loader.Completed -= LeaveEventCompleted;
            loader.Failed -= LeaveEventFailed;
            // Only on success do listeners hear CurrentEventLeft and the character's home location
            // is shown.
            CurrentEventLeft();
            _locationService.ShowLocation(new LocationSpecifier(_locationService.LocationsList.Home, _characterStateService.CharacterId));
        }

        #endregion

        #region JOING_EVENT

        public void JoinEvent(int eventId)
        {
            // Checked before any currency is charged; EventJoiner looks the event up again because
            // it runs later, after the purchase and possibly the dialog.
            var evt = Events.FirstOrDefault(it => it.id == eventId);
            if (evt == null)
            {
                Debug.LogErrorFormat("Failed to find event id={0}", eventId);
                return;
            }

            // join_price is charged in soft currency, and only its completion callback moves on to
            // the leave check and the join request.
            _buyForGameCurrencyService.BuyForSoftCurrency(evt.join_price, () => { TryToPerformAction(() => EventJoiner(eventId)); }, null);
        }

        private void EventJoiner(int eventId)
        {
            // Stored for OnJoinEventCompleted, which has only the loader and must find the event
            // again by id.
            _eventToJoinId = eventId;
            var eventToJoin = Events.FirstOrDefault(@event => @event.id == _eventToJoinId);
            if (eventToJoin == null)
            {
                Debug.LogErrorFormat("Failed to join event with id {0}", _eventToJoinId);
                return;
            }

            // Seat check uses the local PlayersCount: 4 of max_players 4 shows the no-seats
            // notice, 3 of 4 sends the request.
            if (eventToJoin.PlayersCount < eventToJoin.max_players)
            {
                var loader = _networkService.JoinEvent(eventId);
                loader.Completed += OnJoinEventCompleted;
                loader.Failed += OnJoinEventFailed;
            }
            else
            {
                _contextMessageManager.ShowNeutral("notice_event_no_aviailable_seats");
            }
        }

        private void OnJoinEventFailed(UrlLoader<OkResponse> loader, string error)
        {
            loader.Completed -= OnJoinEventCompleted;
            loader.Failed -= OnJoinEventFailed;
            Debug.LogErrorFormat("Failed to init join event request {0}", error);
        }

        private void OnJoinEventCompleted(UrlLoader<OkResponse> loader)
        {
            loader.Completed -= OnJoinEventCompleted;
            loader.Failed -= OnJoinEventFailed;
            // A response can arrive with a server error; that case is logged and leaves
            // CurrentEvent unchanged.
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to complete join event reqluest {0}", loader.Response.error.message);
                return;
            }

            // Looked up again because the event may have ended and been removed while the request
            // was running.
            var eventData = Events.FirstOrDefault(it => it.id == _eventToJoinId);
            if (eventData == null)
            {
                Debug.LogErrorFormat("Failed to join event '{0}'. Missing event deta", _eventToJoinId);
                return;
            }

            CurrentEvent = eventData;
            GetEventParticipants(CurrentEvent.id);
        }

        #endregion

        /// <summary>
        /// Shared last step of joining and of creating your own event; the completion handler
        /// raises EventJoined and moves the player to the event.
        /// </summary>
        private void GetEventParticipants(int eventId)
        {
            var loader = _networkService.GetEventParticipants(eventId);
            loader.Completed += OnEventParticipantsLoadingCompleted;
            loader.Failed += OnEventParticipantsLoadingFailed;
        }

        private void OnEventParticipantsLoadingCompleted(UrlLoader<GetEventParticipantsResponse> loader)
        {
            loader.Completed -= OnEventParticipantsLoadingCompleted;
            loader.Failed -= OnEventParticipantsLoadingFailed;
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to get event participants {0}", loader.Response.error);
                return;
            }

            // Participants are replaced even when the check below finds no current event.
            EventParticipants = loader.Response.result;
            // If the player left while the request was running, there is no event to show.
            if (CurrentEvent == null)
            {
                return;
            }
            EventJoined(CurrentEvent);
            var specifier = new LocationSpecifier(CurrentEvent.loc_type, CurrentEvent.loc_id);
            _locationService.ShowLocation(specifier);
        }

        private void OnEventParticipantsLoadingFailed(UrlLoader<GetEventParticipantsResponse> loader, string error)
        {
            loader.Completed -= OnEventParticipantsLoadingCompleted;
            loader.Failed -= OnEventParticipantsLoadingFailed;
            Debug.LogErrorFormat("Failed to get event participants {0}", error);
        }

        #region PARTICIPANTS

        private void OnEventLeft(EventData eventData)
        {
            var eventToLeave = Events.FirstOrDefault(it => it.id == eventData.EventId);
            if (eventToLeave == null)
            {
                Debug.LogErrorFormat("Missing event data for id:{0}", eventData.EventId);
                return;
            }

            // PlayersCount drops for any event, but the participant list changes only for the
            // current event.
            eventToLeave.PlayersCount -= 1;
            if (CurrentEvent != null && eventData.EventId == CurrentEvent.id)
            {
                // Matched by character cid; a leaver not in the list is ignored without raising
                // CharacterLeftFromCurrentEvent.
                var eventParticipantToLeave =
                    EventParticipants.FirstOrDefault(it => it.character.cid == eventData.CharacterId);
                if (eventParticipantToLeave != null)
                {
                    EventParticipants.Remove(eventParticipantToLeave);
                    CharacterLeftFromCurrentEvent(eventParticipantToLeave);
                }
            }
        }

        private void OnEventJoined(CharacterJoinedEvent eventData)
        {
            var eventToJoin = Events.FirstOrDefault(it => it.id == eventData.EventId);
            if (eventToJoin == null)
            {
                Debug.LogErrorFormat("Missing event data for id:{0}", eventData.EventId);
                return;
            }

            eventToJoin.PlayersCount += 1;
            if (CurrentEvent != null && eventData.EventId == CurrentEvent.id)
            {
                // The new participant is built from the character alone; no other participant
                // fields are filled in here.
                var eventParticipantToJoin = new EventParticipant() { character = eventData.Character };
                EventParticipants.Add(eventParticipantToJoin);
                CharacterJoinedToCurrentEvent(eventParticipantToJoin);
                // A join into a started current event schedules the end notification again.
                if (CurrentEvent.IsStarted)
                {
                    _localNotificationsService.CreateNotification(CurrentEvent.LeftBeforeEndTimeSpan,
                        _localizationService.Translate("push_description_event_ended"));
                }
            }
        }

        #endregion

        /// <summary>
        /// The currency amounts are charged first; their completion callback then goes through the
        /// leave check before the create request is sent.
        /// </summary>
        public void CreateEvent(EventCreateData eventCreateData)
        {
            Action onComplete = () => { TryToPerformAction(() => EventCreator(eventCreateData)); };

            _buyForGameCurrencyService.BuyAutoDetectPaymentType(eventCreateData.SoftCurrency, eventCreateData.HardCurrency, onComplete, null);
        }

        private void EventCreator(EventCreateData eventCreateData)
        {
            var loader = _networkService.CreateEvent(eventCreateData);
            loader.Completed += OnEventCreationCompleted;
            loader.Failed += OnEventCreationFailed;
        }

        /// <summary>
        /// Nothing besides logging happens here; Events and CurrentEvent change only in
        /// OnEventCreated, when the multiplayer service reports the new event.
        /// </summary>
        private void OnEventCreationCompleted(UrlLoader<OkResponse> urlLoader)
        {
            urlLoader.Completed -= OnEventCreationCompleted;
            urlLoader.Failed -= OnEventCreationFailed;
            if (urlLoader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to create event: {0}", urlLoader.Response.error.message);
            }
        }

        private void OnEventCreationFailed(UrlLoader<OkResponse> urlLoader, string error)
        {
            urlLoader.Completed -= OnEventCreationCompleted;
            urlLoader.Failed -= OnEventCreationFailed;
            Debug.LogErrorFormat("Failed to create event: {0}", error);
        }

        #region COMMON

        /// <summary>
        /// Common gate for leave, join and create: while in an event the action runs only after the
        /// leave dialog is confirmed, otherwise it runs at once.
        /// </summary>
        private void TryToPerformAction(Action action)
        {
            if (InEvent)
            {
                ShowEventLeaveDialog((yesNo) => RunIfTrue(yesNo, action));
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// A declined dialog drops the action, so the player stays in the current event and nothing
        /// is sent.
        /// </summary>
        private void RunIfTrue(bool yesNo, Action action)
        {
            if (!yesNo)
            {
                return;
            }

            action();
        }

        /// <summary>
        /// One dialog serves both the location switch and user actions; the given delegate receives
        /// the yes/no result.
        /// </summary>
        private void ShowEventLeaveDialog(YesNoDialogViewOptions.ButtonPressedDelegate onButtonPressedDelegate)
        {
            _uiManager.ShowWindow<YesNoDialogView>(new YesNoDialogViewOptions(
                "dialog_title_event_leave", 
                "dialog_description_event_leave",
                "dialog_button_event_leave_ok", 
                onButtonPressedDelegate,
                "dialog_button_event_leave_cancel", 
                null, 
                null,
                null, 
                ButtonColor.Red,
                ButtonColor.Blue,
                _imageManager.GetSprite(ImageManager.SpriteType.YesNoDialogIcons, "icon_leave"),
                null,
                null,
                YesNoDialogViewOptions.WindowMode.Auto));
        }

        #endregion
    }
}
