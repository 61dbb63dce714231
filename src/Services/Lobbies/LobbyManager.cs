/*
 * Keeps the list of lobbies for the current location type, and the character states of the players
 * in one chosen lobby, both fetched through the network service. The lobby list is reloaded when a
 * location loads, when the character's level changes, and when an event at the current location is
 * created or ends. Each reload empties Lobbies, then replaces it and raises LobbiesLoaded once the
 * loader succeeds. JoinLobby either opens the events window for a lobby with an event, or switches
 * location and starts a second lobby fetch. That fetch refreshes the chosen lobby's player list
 * and then loads those players' character states, raising LobbyParticipantsLoaded.
 * _targetedLobbyForJoin carries the chosen lobby from JoinLobby to that second fetch's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Initialization;
using Map.Objects.Characters;
using Services.Events;
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Ui;
using Ui.Events;
using static Ui.EventCreate.EventViewModel;
using Utils.Network;
using Zenject;

namespace Services.Lobbies
{
    public class LobbyManager : AReinitableService<InitLobbyManagerTask>
    {
        [Inject] private NetworkService _networkService = default;

        [Inject] private LocationService _locationService = default;

        [Inject] private ProxyEventManager _proxyEventManager = default;

        [Inject] private UiManager _uiManager = default;

        [Inject] private CharacterStateService _characterStateService = default;

        [Inject] private EventViewModelFactory _eventViewModelFactory = default;

        /// <summary>
        /// Lobby chosen by JoinLobby and read by UpdateLobbyInfoCompleted. It is reset to null once
        /// an error-free lobby response has been handled. It stays set when JoinLobby opens the
        /// events window instead.
        /// </summary>
        private GetLobbiesResponse.Lobby _targetedLobbyForJoin;

        /// <summary>
        /// Both events start with an empty delegate, so Invoke is safe to call with no subscribers.
        /// </summary>
        public event Action<List<GetLobbiesResponse.Lobby>> LobbiesLoaded = delegate { };
        
        public event Action<List<GetCharacterStateResponse.CharacterState>> LobbyParticipantsLoaded = delegate { };
        
        public List<GetLobbiesResponse.Lobby> Lobbies { get; private set; }

        public List<GetCharacterStateResponse.CharacterState> LobbyParticipants { get; private set; }
        
        /// <summary>
        /// Zenject runs this after injection. It gives Lobbies an empty list so that JoinLobby's
        /// search has a list to scan before the first load.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            _locationService.LocationLoaded += OnLocationLoaded;
            _proxyEventManager.EventCreated += OnEventCreated;
            _proxyEventManager.EventEnded += OnEventEnded;
            Lobbies = new List<GetLobbiesResponse.Lobby>();
        }

        /// <summary>
        /// The level-change subscription and LobbyParticipants are only set up here.
        /// UpdateLobbyInfoCompleted clears LobbyParticipants for an empty lobby, so Init must have
        /// run before participants are requested.
        /// </summary>
        public void Init(List<GetLobbiesResponse.Lobby> lobbies)
        {
            Init();
            _characterStateService.CharacterStatsModel.CharacterLevelChanged += OnCharacterLevelChanged;
            LobbyParticipants = new List<GetCharacterStateResponse.CharacterState>();
            Lobbies = lobbies;
        }

        /// <summary>
        /// Both lists are null after this, so JoinLobby and participant updates need a new Init
        /// before they run again.
        /// </summary>
        protected override void Uninit()
        {
            Lobbies = null;
            LobbyParticipants = null;
        }

        private void OnCharacterLevelChanged(PlayerCharacterStatsModel characterLevelChangedResponse)
        {
            GetLobbies(_locationService.CurrentLocationSpecifier.Type);
        }

        private void OnLocationLoaded()
        {
            GetLobbies(_locationService.CurrentLocationSpecifier.Type);
        }

        public void GetLobbies(string lobbiesType)
        {
            // Emptied at once, so readers see no lobbies from the previous request while this one
            // is in flight. It stays empty if the request fails.
            Lobbies = new List<GetLobbiesResponse.Lobby>();
            UrlLoader<GetLobbiesResponse> loader = _networkService.GetLobbies(lobbiesType);
            loader.Completed += OnLobbyLoaderCompleted;
            loader.Failed += OnLobbyLoaderFailed;
        }

        /// <summary>
        /// On a server-side error only a log is written. Lobbies keeps the empty list from
        /// GetLobbies and LobbiesLoaded is not raised.
        /// </summary>
        private void OnLobbyLoaderCompleted(UrlLoader<GetLobbiesResponse> loader)
        {
            loader.Completed -= OnLobbyLoaderCompleted;
            loader.Failed -= OnLobbyLoaderFailed;
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("failed to load lobbies: {0}", loader.Response.error.message);
                return;
            }
            Lobbies = loader.Response.result;
            LobbiesLoaded.Invoke(Lobbies);
        }

        private void OnLobbyLoaderFailed(UrlLoader<GetLobbiesResponse> loader, string error)
        {
            loader.Completed -= OnLobbyLoaderCompleted;
            loader.Failed -= OnLobbyLoaderFailed;
            Debug.LogErrorFormat("failed to load lobbies: {0}", error);
        }

        /// <summary>
        /// Only events at the current location's id trigger a reload, which uses the current
        /// location's type.
        /// </summary>
        private void OnEventCreated(GetEventsResponse.Event createdEvent)
        {
            if (createdEvent.loc_id == _locationService.CurrentLocationSpecifier.Id)
            {
                GetLobbies(_locationService.CurrentLocationSpecifier.Type);
            }
        }

        private void OnEventEnded(GetEventsResponse.Event endedEvent)
        {
            if (endedEvent.loc_id == _locationService.CurrentLocationSpecifier.Id)
            {
                GetLobbies(_locationService.CurrentLocationSpecifier.Type);
            }
        }

        /// <summary>
        /// Searches only the last loaded Lobbies, and an unknown locId returns without effect. For
        /// example, the lobby with locId 5 and an event opens EventsView for that event with no
        /// location switch. Without an event, the location switches to (locType, 5) and a
        /// participant refresh is requested.
        /// </summary>
        public void JoinLobby(int locId)
        {
            _targetedLobbyForJoin = Lobbies.FirstOrDefault(x => x.locId == locId);
            if (_targetedLobbyForJoin == null)
            {
                return;
            }

            if (_targetedLobbyForJoin.@event != null)
            {
                EventsViewOptions eventsViewOptions = new EventsViewOptions(_eventViewModelFactory.Create(_targetedLobbyForJoin.@event));
                _uiManager.ShowWindow<EventsView>(eventsViewOptions);
            }
            else
            {
                LocationSpecifier locationSpecifier = new LocationSpecifier(_targetedLobbyForJoin.locType, _targetedLobbyForJoin.locId);
                _locationService.SwitchLocation(locationSpecifier, false);
                GetLobbyParticipants();
            }
        }

        public void GetLobbyParticipants()
        {
            GetLobbyParticipants(_locationService.CurrentLocationSpecifier.Type);
        }

        /// <summary>
        /// Calls the same lobby endpoint as GetLobbies but with different handlers, which use the
        /// response to refresh one lobby's players.
        /// </summary>
        public void GetLobbyParticipants(string locType)
        {
            UrlLoader<GetLobbiesResponse> loader = _networkService.GetLobbies(locType);
            loader.Completed += UpdateLobbyInfoCompleted;
            loader.Failed += UpdateLobbyInfoFailed;
        }

        private void UpdateLobbyInfoCompleted(UrlLoader<GetLobbiesResponse> loader)
        {
            loader.Completed -= UpdateLobbyInfoCompleted;
            loader.Failed -= UpdateLobbyInfoFailed;
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("failed to update lobby info: {0}", loader.Response.error);
                return;
            }

            // Lobbies is replaced here too, but LobbiesLoaded is not raised.
            Lobbies = loader.Response.result;
            // When called directly rather than from JoinLobby, the lobby at the current location
            // id is used.
            if (_targetedLobbyForJoin == null)
            {
                _targetedLobbyForJoin = Lobbies.Find(x => x.locId == _locationService.CurrentLocationSpecifier.Id);
            }
            // The target may come from an older list, so its entry is looked up again by locId in
            // the new result and its players are copied onto the target.
            GetLobbiesResponse.Lobby freshLobby = _targetedLobbyForJoin == null
                ? null
                : loader.Response.result.Find(x => x.locId == _targetedLobbyForJoin.locId);
            if (freshLobby == null)
            {
                Debug.LogError("failed to update lobby info: lobby not found");
                _targetedLobbyForJoin = null;
                return;
            }
            _targetedLobbyForJoin.players = freshLobby.players;
            // With no players the character-state request is skipped and an empty list is raised.
            if (_targetedLobbyForJoin.players.Count == 0)
            {
                LobbyParticipants.Clear();
                LobbyParticipantsLoaded.Invoke(LobbyParticipants);
            }
            else
            {
                UrlLoader<GetCharacterStateResponse> charactersLoader = _networkService.GetCharacterStates(_targetedLobbyForJoin.players.ToArray());
                charactersLoader.Completed += OnLobbyParticipantsLoaderCompleted;
                charactersLoader.Failed += OnLobbyParticipantsLoaderFailed;
            }
            // Cleared before the character states arrive, so the next call chooses its lobby
            // afresh.
            _targetedLobbyForJoin = null;
        }

        private void UpdateLobbyInfoFailed(UrlLoader<GetLobbiesResponse> loader, string error)
        {
            loader.Completed -= UpdateLobbyInfoCompleted;
            loader.Failed -= UpdateLobbyInfoFailed;
            Debug.LogErrorFormat("failed to update lobby info: {0}", error);
        }

        /// <summary>
        /// Server errors are routed through the failed handler so unsubscribing and logging happen
        /// in one place. LobbyParticipants is then left as it was.
        /// </summary>
        private void OnLobbyParticipantsLoaderCompleted(UrlLoader<GetCharacterStateResponse> loader)
        {
            if (loader.Response.HasError)
            {
                OnLobbyParticipantsLoaderFailed(loader, loader.Response.error.message);
                return;
            }
            
            loader.Completed -= OnLobbyParticipantsLoaderCompleted;
            loader.Failed -= OnLobbyParticipantsLoaderFailed;
            LobbyParticipants = loader.Response.result;
            LobbyParticipantsLoaded.Invoke(LobbyParticipants);
        }

        private void OnLobbyParticipantsLoaderFailed(UrlLoader<GetCharacterStateResponse> loader, string error)
        {
            loader.Completed -= OnLobbyParticipantsLoaderCompleted;
            loader.Failed -= OnLobbyParticipantsLoaderFailed;
            Debug.LogErrorFormat("failed to load lobby participants: {0}", error);
        }

        private void Unsubscribe()
        {
            _locationService.LocationLoaded -= OnLocationLoaded;
            _proxyEventManager.EventCreated -= OnEventCreated;
            _proxyEventManager.EventEnded -= OnEventEnded;
            _characterStateService.CharacterStatsModel.CharacterLevelChanged -= OnCharacterLevelChanged;
        }
    }
}
