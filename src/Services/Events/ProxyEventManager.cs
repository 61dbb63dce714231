/*
 * Filters the event manager's events down to one location type and caches that list. It also tells
 * listeners when the list should be rebuilt. Created, ended and reinitialised events, a character
 * level change and a 30-minute timer all set a shared refiltering flag, and all but the timer also
 * raise Refiltered. GetEvents rebuilds the cache only while that flag is set or fewer than three
 * events remain. Init must run before GetEvents, because it creates the list and the timer that
 * GetEvents restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Map.Objects.Characters;
using Services.Network.Responses;
using Zenject;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;
using Services.Location;

namespace Services.Events
{
    public class ProxyEventManager
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event Action<GetEventsResponse.Event> EventCreated = e => { };

        public event Action<GetEventsResponse.Event> EventEnded = e => { };

        public event Action Refiltered = () => { };

        public event Action<string, int> EventsCountInSpecificLocationChanged = (a, b) => { };

        [Inject] private CharacterStateService _characterStateService;
        [Inject] private EventManager _eventManager;
        [Inject] private LocationService _locationService;
        [Inject] private ViewedEventsService _viewedEventsService;

        private const int MAX_FILTERED_EVENTS_COUNT = 7;

        private readonly TimeSpan _refilteringCooldown = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Static, so every instance of this class shares the flag; the timer callback sets it from
        /// a thread-pool thread.
        /// </summary>
        private static bool _isNeedRefiltering = false;

        private Timer _refilteringTimer;
        private List<GetEventsResponse.Event> _events;

        /// <summary>
        /// Integer division makes the limit 7 / 2 = 3, so this is true when the event manager holds
        /// 0, 1 or 2 events.
        /// </summary>
        private bool HalfOfEventsIsEnded => _eventManager.Events.Count < MAX_FILTERED_EVENTS_COUNT / 2;

        [Inject]
        private void OnPostInject()
        {
            _eventManager.EventCreated += OnEventCreated;
            _eventManager.EventEnded += OnEventEnded;
            _eventManager.Reinited += OnReinitialized;
        }

        public void Init()
        {
            _events = new List<GetEventsResponse.Event>();
            _isNeedRefiltering = true;
            // Each Init call drops the previous subscriptions and timer before adding new ones,
            // so a reinit runs Init again without piling up handlers.
            _eventManager.Reinited -= Init;
            _eventManager.Reinited += Init;
            InitializeRefilteringTimer();
            _characterStateService.CharacterStatsModel.CharacterLevelChanged -= OnCharacterLevelChanged;
            _characterStateService.CharacterStatsModel.CharacterLevelChanged += OnCharacterLevelChanged;
            _viewedEventsService.EventMarkedAsViewed -= OnEventMarkedAsViewed;
            _viewedEventsService.EventMarkedAsViewed += OnEventMarkedAsViewed;
        }

        private void OnEventMarkedAsViewed(int eventId)
        {
            // Looks the id up among the current events; an id that is no longer there, such as an
            // ended event, raises nothing.
            var evnt = _eventManager.Events.FirstOrDefault(@event => @event.id == eventId);
            if (evnt != null)
            {
                var count = GetUnViewedEventsCount(evnt.loc_type);
                EventsCountInSpecificLocationChanged(evnt.loc_type, count);
            }
        }

        public int GetUnViewedEventsCount()
        {
            var res = 0;
            var locTypes = _locationService.LocationsNames;

            // Sums per known location name, so events whose loc_type is not in LocationsNames are
            // not counted, and a name listed twice is counted twice.
            foreach (var loc in locTypes)
            {
                var count = GetUnViewedEventsCount(loc);
                res += count;
            }

            return res;
        }

        public int GetUnViewedEventsCount(string locationType)
        {
            var events = GetAvalableEvents(locationType);
            var events2 = events.Where(@event => !_viewedEventsService.Value.Contains(@event.id));
            return events2.Count();
        }

        public List<GetEventsResponse.Event> GetEvents(string locationType)
        {
            // The cached list is returned only when no refilter is pending and at least three
            // events exist.
            if (!_isNeedRefiltering && !HalfOfEventsIsEnded)
            {
                return _events;
            }

            _events = GetAvalableEvents(locationType);
            // Stop then Start restarts the 30-minute countdown, so the next timed refilter comes a
            // full cooldown after this rebuild.
            _refilteringTimer.Stop();
            _refilteringTimer.Start();
            return _events;
        }

        private List<GetEventsResponse.Event> GetAvalableEvents(string locationType)
        {
            var events = new List<GetEventsResponse.Event>();

            var filteredEvents = _eventManager.Events
                .Where(@event => @event.loc_type == locationType)
                .ToList();

            events = filteredEvents;

            // Drops repeated entries, using the event type's own equality, before copying the rest
            // back into a list.
            return new HashSet<GetEventsResponse.Event>(events).ToList();
        }

        private void OnCharacterLevelChanged(PlayerCharacterStatsModel playerCharacterStatsModel)
        {
            _isNeedRefiltering = true;
            Refiltered();
        }

        private void OnReinitialized()
        {
            _isNeedRefiltering = true;
            Refiltered();
        }

        private void InitializeRefilteringTimer()
        {
            // Unhooks, stops and disposes the old timer first, so its Elapsed no longer reaches
            // this instance.
            if (_refilteringTimer != null)
            {
                _refilteringTimer.Elapsed -= RefilteringCooldownPassed;
                _refilteringTimer.Stop();
                _refilteringTimer.Dispose();
            }

            _refilteringTimer = new Timer();
            _refilteringTimer.Elapsed += RefilteringCooldownPassed;
            // Interval is in milliseconds, so 30 minutes gives 1,800,000. AutoReset keeps its
            // default of true, so the timer fires repeatedly.
            _refilteringTimer.Interval = _refilteringCooldown.TotalMilliseconds;
            _refilteringTimer.Start();
        }

        private void RefilteringCooldownPassed(object source, ElapsedEventArgs e)
        {
            // Only sets the flag and raises no event, so listeners see the change only on their
            // next GetEvents call.
            _isNeedRefiltering = true;
        }

        private void OnEventCreated(GetEventsResponse.Event createdEvent)
        {
            _isNeedRefiltering = true;
            Refiltered();
        }

        private void OnEventEnded(GetEventsResponse.Event endedEvent)
        {
            _isNeedRefiltering = true;
            Refiltered();
        }
    }
}
