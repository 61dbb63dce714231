/*
 * Owns the global chat, the local chat and the conversations storage, built through the DI
 * container after injection. Init runs the base reinit step first, then fills each flow from its
 * server message list. Uninit only clears the conversations storage.
 */
using System.Collections.Generic;
using Services.Network.Responses;
using Zenject;

namespace Services.ChatService
{
    public class ChatService : AReinitableService<InitChatServiceTask>
    {
        private GlobalChat _globalChat;
        private LocalChat _localChat;

        [Inject] private DiContainer _diContainer;

        public MessageFlow Global => _globalChat;

        public MessageFlow Local => _localChat;

        public ConversationsStorage ConversationsStorage { get; private set; }

        [Inject]
        private void OnPostInject()
        {
            // Instantiate rather than new, so Zenject injects the dependencies these flows
            // declare.
            _globalChat = _diContainer.Instantiate<GlobalChat>();
            _localChat = _diContainer.Instantiate<LocalChat>();
            ConversationsStorage = _diContainer.Instantiate<ConversationsStorage>();
        }

        public void Init(IEnumerable<GetChatMessagesResponse.ChatMessage> globalMessages,
            IEnumerable<GetChatMessagesResponse.ChatMessage> localMessages,
            IEnumerable<GetChatMessagesResponse.ChatMessage> conversations)
        {
            Init();
            _globalChat.Init(globalMessages);
            _localChat.Init(localMessages);
            ConversationsStorage.Init(conversations);
        }

        protected override void Uninit()
        {
            ConversationsStorage.Uninit();
        }
    }
}
