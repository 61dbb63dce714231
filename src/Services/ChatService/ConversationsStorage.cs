using System;
using System.Collections.Generic;
using System.Linq;
using Services.Network;
using Services.Network.Responses;
using Zenject;

namespace Services.ChatService
{
    /// <summary>
    /// The player's private conversations, one per interlocutor; a message from someone new opens
    /// a conversation with them.
    /// </summary>
    public class ConversationsStorage
    {
        [Inject] private DiContainer _container;
        [Inject] private InterloctursStorage _interlocutors;
        [Inject] private MultiplayerService _multiplayerService;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        private readonly Dictionary<int, Conversation> _conversations = new Dictionary<int, Conversation>();

        /// <summary>
        /// Raised with the sender's id for every private message that arrives.
        /// </summary>
        public event Action<int> MessageReceived = senderId => { };
        public event Action ConversationsChanged = () => { };

        public IEnumerable<Conversation> Conversations
        {
            get { return _conversations.Values.ToList(); }
        }

        /// <summary>
        /// Takes the last message of each conversation, as the server lists them.
        /// </summary>
        public void Init(IEnumerable<GetChatMessagesResponse.ChatMessage> lastMessages)
        {
            foreach (var message in lastMessages)
            {
                GetConversation(_interlocutors.Get(message.character));
            }

            _multiplayerService.PrivateChatMessageReceived += OnPrivateChatMessageReceived;
            // The socket outlives the Main scene: its messages go to the next scene's storage.
            _mainSceneIsGoingToDestroySignal.Listen(Uninit);
        }

        public void Uninit()
        {
            _multiplayerService.PrivateChatMessageReceived -= OnPrivateChatMessageReceived;
            _mainSceneIsGoingToDestroySignal.Unlisten(Uninit);
            foreach (var conversation in _conversations.Values)
            {
                conversation.Stop();
            }

            _conversations.Clear();
            ConversationsChanged();
        }

        public Conversation GetConversation(Interlocutor.InterlocutorInitialData data)
        {
            return GetConversation(_interlocutors.Get(data));
        }

        private Conversation GetConversation(Interlocutor interlocutor)
        {
            Conversation conversation;
            if (_conversations.TryGetValue(interlocutor.Id, out conversation))
            {
                return conversation;
            }

            conversation = _container.Instantiate<Conversation>(new object[] { interlocutor });
            _conversations[interlocutor.Id] = conversation;
            conversation.Start();
            ConversationsChanged();
            return conversation;
        }

        private void OnPrivateChatMessageReceived(GetChatMessagesResponse.ChatMessage message)
        {
            // A conversation made here loads its history, which already holds this message.
            GetConversation(_interlocutors.Get(message.character));
            MessageReceived(message.sender_id);
        }
    }
}
