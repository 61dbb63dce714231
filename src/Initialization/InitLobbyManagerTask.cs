/*
 * Loads the lobby list for the current location's type from the network service and gives it to
 * the lobby manager as one initialization step. OnStart only starts the request, and the loader's
 * events finish the work. Both handlers first unsubscribe from the loader. An error response or a
 * failed request ends in Fail. The first successful response initializes the manager and completes
 * the task, and any later success raises Reinitialized instead.
 */
using System;
using System.Collections.Generic;
using Services.Location;
using Services.Lobbies;
using Services.Network;
using Services.Network.Responses;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitLobbyManagerTask : InitializeTask
    {
        /// <summary>
        /// The empty default delegate lets Reinitialized() be invoked without a null check, even
        /// with no subscribers.
        /// </summary>
        public event Action Reinitialized = () => { };

        [Inject] private LobbyManager _lobbyManager;
        [Inject] private NetworkService _networkService;
        [Inject] private LocationService _locationService;

        /// <summary>
        /// This becomes true only after a successful response, so the first success takes the
        /// Complete branch.
        /// </summary>
        private bool _isInitializationDone;
        private List<GetLobbiesResponse.Lobby> _lobbies;

        protected override void OnStart()
        {
            var loader = _networkService.GetLobbies(_locationService.CurrentLocationSpecifier.Type);
            loader.Completed += OnLobbyLoaderCompleted;
            loader.Failed += OnLobbyLoaderFailed;
        }

        private void OnLobbyLoaderCompleted(UrlLoader<GetLobbiesResponse> loader)
        {
            // Detaching both handlers means each loader is handled at most once, whichever event
            // fires.
            loader.Completed -= OnLobbyLoaderCompleted;
            loader.Failed -= OnLobbyLoaderFailed;

            if (loader.Response.HasError)
            {
                UnityEngine.Debug.LogErrorFormat("failed to load lobbies: {0}", loader.Response.error.message);
                Fail();
                return;
            }

            _lobbies = loader.Response.result;

            // On a repeat success only _lobbies is replaced; _lobbyManager.Init is not called
            // again.
            if (_isInitializationDone)
                Reinitialized();
            else
                Complete();

            _isInitializationDone = true;
        }

        private void OnLobbyLoaderFailed(UrlLoader<GetLobbiesResponse> loader, string error)
        {
            loader.Completed -= OnLobbyLoaderCompleted;
            loader.Failed -= OnLobbyLoaderFailed;

            UnityEngine.Debug.LogErrorFormat("failed to load lobbies: {0}", error);
            Fail();
        }

        private void Complete()
        {
            _lobbyManager.Init(_lobbies);

            InvokeCompleted();
        }

        private void Fail()
        {
            // ErrorInfo is set before InvokeFailed so listeners of the failure can already read
            // it.
            ErrorInfo = new InitializeErrorInfo("Init lobbyManager failed");
            UnityEngine.Debug.LogError("Init lobbyManager failed");
            InvokeFailed();
        }
    }
}
