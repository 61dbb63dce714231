/*
 * Supplies the events window with view models for the events of one location type. The type starts
 * as the current location's type, or as the first known location name when there is no current
 * location. Setting LocationType rebuilds the list at once. Creation, end and refiltering in
 * ProxyEventManager also rebuild it, and joining any event through EventManager asks the window to
 * close. The subscriptions made in OnPostInject are dropped when the view closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Events;
using Services.Location;
using Services.Network.Responses;
using Ui.Base;
using Ui.EventCreate;
using Zenject;

namespace Ui.Events
{
    /// <summary>
    /// The events of one location type, rebuilt when the type changes or the list of events does;
    /// joining an event closes the window.
    /// </summary>
    public class EventsViewModel : AViewModel
    {
        [Inject] private ProxyEventManager _proxyEventManager;
        [Inject] private EventManager _eventManager;
        [Inject] private LocationService _locationService;
        [Inject] private UiManager _uiManager;
        [Inject] private EventViewModel.EventViewModelFactory _eventViewModelFactory;

        private string _locationType;

        public event Action<IEnumerable<EventViewModel>> ContentChanged = content => { };
        public event Action CloseRequared = () => { };

        /// <summary>
        /// Empty until the first Refresh, which OnPostInject runs.
        /// </summary>
        public IEnumerable<EventViewModel> Content { get; private set; } = new List<EventViewModel>();

        public IEnumerable<string> LocationTypes
        {
            get { return _locationService.LocationsNames; }
        }

        public string LocationType
        {
            get { return _locationType; }
            set
            {
                // Rebuilds even when the value is unchanged.
                _locationType = value;
                Refresh();
            }
        }

        protected override void OnPostInject()
        {
            // FirstOrDefault gives null when there are no location names, and Refresh then shows
            // an empty list.
            _locationType = _locationService.CurrentLocationSpecifier != null
                ? _locationService.CurrentLocationSpecifier.Type
                : LocationTypes.FirstOrDefault();
            _proxyEventManager.EventCreated += OnEventsChanged;
            _proxyEventManager.EventEnded += OnEventsChanged;
            _proxyEventManager.Refiltered += Refresh;
            _eventManager.EventJoined += OnEventJoined;
            Refresh();
        }

        protected override void OnBeforeViewClosed()
        {
            _proxyEventManager.EventCreated -= OnEventsChanged;
            _proxyEventManager.EventEnded -= OnEventsChanged;
            _proxyEventManager.Refiltered -= Refresh;
            _eventManager.EventJoined -= OnEventJoined;
        }

        public void ShowEventCreateWindow()
        {
            _uiManager.ShowWindow<EventCreateView>();
        }

        /// <summary>
        /// The event passed in is not used; the whole list is rebuilt from the manager.
        /// </summary>
        private void OnEventsChanged(GetEventsResponse.Event @event)
        {
            Refresh();
        }

        private void OnEventJoined(GetEventsResponse.Event @event)
        {
            CloseRequared();
        }

        private void Refresh()
        {
            // Builds a fresh list of new view models each time. ToList materialises it, so views
            // that enumerate Content do not rerun the query or the factory.
            Content = _locationType == null
                ? new List<EventViewModel>()
                : _proxyEventManager.GetEvents(_locationType).Select(it => _eventViewModelFactory.Create(it)).ToList();
            ContentChanged(Content);
        }
    }
}
