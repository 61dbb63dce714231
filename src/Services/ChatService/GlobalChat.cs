/*
 * Connects the shared message flow to the global channel. Messages pushed by the multiplayer
 * service are added to the flow, and sent text goes out through the network service as a global
 * chat message. Start is called from the inject method, once the fields above are filled.
 */
using Services.Network;
using Services.Network.Responses;
using Ui.Chat;
using Zenject;

namespace Services.ChatService
{
    /// <summary>
    /// The chat every player reads.
    /// </summary>
    public class GlobalChat : MessageFlow
    {
        [Inject] private INetworkService _networkService;
        [Inject] private MultiplayerService _multiplayerService;

        [Inject]
        private void OnPostInject()
        {
            Start();
        }

        protected override void Subscribe()
        {
            // Calls the base so the flow's own subscriptions stay in place next to this one.
            base.Subscribe();
            _multiplayerService.GlobalChatMessageReceived += OnMessageReceived;
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            _multiplayerService.GlobalChatMessageReceived -= OnMessageReceived;
        }

        protected override void SendMessage(string text)
        {
            _networkService.SendChatMessage(ChatType.Global, text);
        }

        private void OnMessageReceived(GetChatMessagesResponse.ChatMessage message)
        {
            AddMessage(ToChatMessage(message));
        }
    }
}
