/*
 * Tracks which location the player is in and drives changes of location. Public requests are
 * checked, turned into a network loader (a visit or a show) and handed to a LoadLocationTask,
 * whose completion or cancellation updates the state and raises the loading events. Location
 * metadata is given once through Init and keyed by type, and most lookups read that dictionary, so
 * Init must run first. Switch requests may be deferred through the LocationSwitcher, which reads
 * the pending specifier from a shared field when it runs. The service also reacts to the player
 * being kicked and drops its subscriptions when the main scene is about to be destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Services.Events;
using Services.Location.Lockers;
using Services.Network;
using Services.Network.Responses.MultiplayerService;
using Services.Stats;
using UnityEngine;
using Ui;
using static Ui.EventCreate.EventViewModel;
using Ui.Events;
using Ui.Mainscreen;
using Ui.YesNoDialog;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Services.Location
{
    public class LocationService
    {
        [Inject] private DiContainer _container;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private INetworkService _networkService;
        [Inject] private EventManager _eventManager;
        [Inject] private UiManager _uiManager;
        [Inject] private EventViewModelFactory _eventViewModelFactory;
        [Inject] private ContextMessageManager _contextMessageManager;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action LocationStartedLoading = () => { };
        public event Action LocationLoaded = () => { };
        public event Action LocationFailedToLoad = () => { };
        public event Action<LocationSpecifier> RequestedLocationChange = spc => { };

        [Inject]
        private MultiplayerService _multiplayerService;

        /// <summary>
        /// Metadata keyed by location type; null until Init runs.
        /// </summary>
        private Dictionary<string, LocationMetaData> _locationsMetaData;
        private string _locationType;
        /// <summary>
        /// Target of a deferred switch, read by the LocationSwitcher operation only when it runs,
        /// so the latest value stored here wins.
        /// </summary>
        private LocationSpecifier _specifierToSwitch;
        /// <summary>
        /// Specifier in effect before the latest load began, restored if that load is cancelled.
        /// </summary>
        private LocationSpecifier _previousLocationSpecifier;
        private bool _editMode;

        public Interruptable LocationSwitcher { get; private set; }

        public LocationService()
        {
            // The lambda calls GetSwitchOperation at run time, so the switch uses whatever
            // _specifierToSwitch holds at that moment.
            LocationSwitcher = new Interruptable(() => { GetSwitchOperation().Invoke(); });
            LocationsList = new LocationsList();
        }
        /// <summary>
        /// Two specifiers match when they are the same object or share both Id and Type; specifierA
        /// must not be null unless both are the same reference.
        /// </summary>
        private static bool AreEqual(LocationSpecifier specifierA, LocationSpecifier specifierB)
        {
            if (ReferenceEquals(specifierA, specifierB))
            {
                return true;
            }

            if (specifierA.Id != specifierB.Id)
            {
                return false;
            }

            if (specifierA.Type != specifierB.Type)
            {
                return false;
            }

            return true;
        }
        public LocationSpecifier CurrentLocationSpecifier { get; set; }

        public LocationMetaData CurrentLocationMetaData
        {
            // Needs Init and a current specifier, and throws if the current type is absent from
            // the metadata.
            get { return _locationsMetaData[CurrentLocationSpecifier.Type]; }
        }

        public LocationsList LocationsList { get; private set; }

        public IEnumerable<string> LocationsNames
        {
            get { return _locationsMetaData.Keys; }
        }

        public bool IsOwnHomeLocation
        {
            get
            {
                // True only for the home type whose id is this character's, so another player's
                // home does not count.
                return (CurrentLocationSpecifier.Type == LocationsList.Home && (CurrentLocationSpecifier.Id == _characterStateService.CharacterId));
            }
        }

        public bool IsOffice
        {
            get
            {
                return (CurrentLocationSpecifier.Type == LocationsList.Office);
            }
        }

        public bool IsEditmode
        {
            get { return _editMode; }
        }

        public bool IsShowSplash { get; set; }

        public bool IsLoading { get; private set; }

        public string DefaultLocation { get; set; }

        public void Init(IEnumerable<LocationMetaData> locationsMetaData, bool editMode = false)
        {
            // ToDictionary throws if two entries share the same Type.
            _locationsMetaData = locationsMetaData.ToDictionary(it => it.Type, it => it);
            Subscribe();
            _editMode = editMode;
        }

        private void Subscribe()
        {
            // Both subscriptions are removed when the main scene is about to be destroyed, so
            // kicks are ignored after that.
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.CharacterKicked += OnCharacterKicked;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.CharacterKicked -= OnCharacterKicked;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        private void OnCharacterKicked(CharacterKickedData characterKickedData)
        {
            // Kicks of other characters are ignored.
            var isCurrent = characterKickedData.CharacterId == _characterStateService.CharacterId;
            if (!isCurrent)
            {
                return;
            }

            // A configured default location is switched to by type; otherwise the location named
            // in the kick data is shown directly, without the event checks of SwitchLocation.
            if (DefaultLocation != null)
            {
                SwitchLocation(DefaultLocation);
            }
            else
            {
                ShowLocation(new LocationSpecifier(characterKickedData.NewLocationType, characterKickedData.NewLocationId));
            }
        }

        public IEnumerable<LocationMetaData> LocationsMetaData
        {
            get
            {
                return _locationsMetaData.Values;
            }
        }

        public LocationMetaData GetLocationMetaData(string type)
        {
            return _locationsMetaData[type];
        }

        public IEnumerable<string> GetLoactionMetaDataTypeList()
        {
            return _locationsMetaData.Keys;
        }

        public IEnumerable<QuestLocker> GetQuestLockers()
        {
            // Flattens the quest lockers of all locations into one sequence; lockers of other
            // kinds are skipped.
            return _locationsMetaData.Values.SelectMany((LocationMetaData meta) => meta.Lockers.OfType<QuestLocker>());
        }

        private Action GetSwitchOperation()
        {
            return () => SwitchLocationInternal(_specifierToSwitch);
        }

        public void SwitchLocation(string locationType)
        {
            // Home is addressed by the character's own id; any other type gets id -1, so for
            // example "club" becomes (club, -1).
            if (locationType == LocationsList.Home)
            {
                SwitchLocation(new LocationSpecifier(locationType, _characterStateService.CharacterId), false);
            }
            else
            {
                SwitchLocation(new LocationSpecifier(locationType, -1), false);
            }
        }

        public void SwitchLocation(LocationSpecifier specifier, bool force = false)
        {
            Debug.Log($"[LocationService] SwitchLocation: {specifier}");
            // Raised before any check, so listeners also see requests that are then rejected,
            // including a null one.
            RequestedLocationChange(specifier);

            if (specifier == null)
            {
                throw new ArgumentNullException("specifier");
            }
            // Throws rather than queueing while a load is in progress.
            if (IsLoading)
            {
                throw new InvalidOperationException("Location already loading");
            }
            // Asking for the location that is already current does nothing.
            if (CurrentLocationSpecifier != null && AreEqual(CurrentLocationSpecifier, specifier))
            {
                return;
            }

            // An owner of an active event who is in a home-type location may not leave; a notice
            // is shown instead.
            if (_eventManager.InEvent && _eventManager.CurrentEvent.owner_id == _characterStateService.CharacterId &&
                CurrentLocationSpecifier != null && CurrentLocationSpecifier.Type == LocationsList.Home)
            {
                _contextMessageManager.ShowNeutral("notice_event_leave_unavailable");
                return;
            }

            // If an event is held at the target, a dialog replaces the switch; pressing yes opens
            // that event's view, and neither answer moves the player.
            var targetEvent = _eventManager.Events.FirstOrDefault(it =>
                it.loc_type == specifier.Type && it.loc_id == specifier.Id);

            if (targetEvent != null)
            {
                _uiManager.ShowWindow<YesNoDialogView>(new YesNoDialogViewOptions(
                    new YesNoDialogViewOptions.KeySet("dialog_title_location_with_event",
                        "dialog_description_location_with_event",
                        "dialog_button_location_with_event_ok",
                        "dialog_button_location_with_event_cancel"),
                    yesButtonWasPressed =>
                    {
                        if (yesButtonWasPressed)
                        {
                            _uiManager.ShowWindow<EventsView>(
                                new EventsViewOptions(_eventViewModelFactory.Create(targetEvent)));
                        }
                    }));

                return;
            }

            // force loads at once, bypassing the LocationSwitcher.
            if (force)
            {
                SwitchLocationInternal(specifier);
                return;
            }
            // Otherwise the target is stored for the LocationSwitcher, whose operation reads it
            // when it runs.
            _specifierToSwitch = specifier;
            LocationSwitcher.Run();
        }

        /// <summary>
        /// Same checks as SwitchLocation but without the event checks or the switcher; it loads
        /// through the network show request instead of a visit.
        /// </summary>
        public void ShowLocation(LocationSpecifier specifier)
        {
            Debug.Log($"[LocationService] ShowLocation: {specifier}");
            RequestedLocationChange(specifier);

            if (specifier == null)
            {
                throw new ArgumentNullException("specifier");
            }
            if (IsLoading)
            {
                throw new InvalidOperationException("Location already loading");
            }
            if (CurrentLocationSpecifier != null && AreEqual(CurrentLocationSpecifier, specifier))
            {
                return;
            }

            ShowLocationInternal(specifier);
        }

        private void SwitchLocationInternal(LocationSpecifier specifier)
        {
            // The current specifier is set before loading, so it already names the target while
            // loading; the previous one is restored if loading fails.
            _previousLocationSpecifier = CurrentLocationSpecifier;
            CurrentLocationSpecifier = specifier;
            LoadLocationInternal(() => _networkService.VisitLocation(specifier));
        }

        private void ShowLocationInternal(LocationSpecifier specifier)
        {
            _previousLocationSpecifier = CurrentLocationSpecifier;
            CurrentLocationSpecifier = specifier;
            LoadLocationInternal(() => _networkService.ShowLocation(specifier));
        }

        /// <summary>
        /// All loads pass through here: it marks IsLoading, starts the loading stat, creates a
        /// LoadLocationTask with the loader factory and the splash flag as extra arguments, and
        /// subscribes to its outcome.
        /// </summary>
        private void LoadLocationInternal(Func<UrlLoader<Services.Network.Responses.VisitLocationResponse>> provider)
        {
            if (IsLoading)
            {
                throw new InvalidOperationException("Location is already loading");
            }

            _container.Resolve<StatService>().TrackStart(Process.Loading);
            IsLoading = true;
            // The provider is passed uninvoked, so the network request is created only when the
            // task calls it.
            var task = _container.Instantiate<LoadLocationTask>(new List<object> { provider, IsShowSplash });
            LocationStartedLoading();
            // Handlers are attached before Start so an outcome reported during Start is not
            // missed.
            task.Completed += OnTaskCompleted;
            task.Cancelled += OnTaskCancelled;
            task.Start();
        }

        private void OnTaskCompleted(IAsyncTask task)
        {
            // IsLoading is cleared before LocationLoaded is raised, so listeners may start a new
            // load.
            StopLoading(task);
            _container.Resolve<StatService>().TrackComplete(Process.Loading);
            LocationLoaded();
        }

        /// <summary>
        /// Raises LocationLoaded without loading anything, leaving IsLoading, the stats and the
        /// specifiers untouched.
        /// </summary>
        public void InvokeLocationLoad()
        {
            LocationLoaded();
        }

        private void OnTaskCancelled(IAsyncTask task)
        {
            StopLoading(task);
            // Rolls back to the location in effect before the failed load; the loading stat is not
            // completed on this path.
            CurrentLocationSpecifier = _previousLocationSpecifier;
            LocationFailedToLoad();
        }

        private void StopLoading(IAsyncTask task)
        {
            // Detaching both handlers means a later outcome from the same task no longer reaches
            // this service.
            task.Completed -= OnTaskCompleted;
            task.Cancelled -= OnTaskCancelled;
            IsLoading = false;
        }
    
    }
}
