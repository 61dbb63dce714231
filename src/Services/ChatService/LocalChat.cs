/*
 * Connects the message flow to the location channel. Messages pushed by the multiplayer service
 * are added, and sent text goes out as a local chat message. Each time a location finishes
 * loading, its messages are requested again and handed to Init. Errors are only logged, and in
 * that case Init is not called.
 */
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using Ui.Chat;
using UnityEngine;
using Utils.Network;
using Zenject;

namespace Services.ChatService
{
    /// <summary>
    /// The chat of the location the player is in; it is loaded again whenever a location loads.
    /// </summary>
    public class LocalChat : MessageFlow
    {
        [Inject] private INetworkService _networkService;
        [Inject] private MultiplayerService _multiplayerService;
        [Inject] private LocationService _locationService;

        [Inject]
        private void OnPostInject()
        {
            Start();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            _multiplayerService.LocalChatMessageReceived += OnMessageReceived;
            // Subscribed together with the message event, so Unsubscribe releases it too.
            _locationService.LocationLoaded += OnLocationLoaded;
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            _multiplayerService.LocalChatMessageReceived -= OnMessageReceived;
            _locationService.LocationLoaded -= OnLocationLoaded;
        }

        protected override void SendMessage(string text)
        {
            _networkService.SendChatMessage(ChatType.Local, text);
        }

        private void OnMessageReceived(GetChatMessagesResponse.ChatMessage message)
        {
            AddMessage(ToChatMessage(message));
        }

        private void OnLocationLoaded()
        {
            // Each load makes a new loader, and its handlers detach themselves on either outcome.
            var loader = _networkService.GetLocalChatMessages();
            loader.Completed += OnMessagesLoaded;
            loader.Failed += OnMessagesFailed;
        }

        private void OnMessagesLoaded(UrlLoader<GetChatMessagesResponse> loader)
        {
            loader.Completed -= OnMessagesLoaded;
            loader.Failed -= OnMessagesFailed;
            // A delivered response can still carry a server error; it is logged and Init is
            // skipped.
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to get location chat messages: {0}", loader.Response.error.message);
                return;
            }

            Init(loader.Response.result);
        }

        private void OnMessagesFailed(UrlLoader<GetChatMessagesResponse> loader, string error)
        {
            loader.Completed -= OnMessagesLoaded;
            loader.Failed -= OnMessagesFailed;
            Debug.LogErrorFormat("Failed to get location chat messages: {0}", error);
        }
    }
}
