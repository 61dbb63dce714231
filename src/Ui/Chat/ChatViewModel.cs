/*
 * Holds the chat window's state: which feed it shows and, for private chat, which conversation; it
 * tells the view about changes through Changed. Every Show path ends in Show(ChatViewOptions).
 * That method settles Private versus Conversations by whether a conversation is set, marks a shown
 * conversation as viewed locally and read on the server, and then raises Changed. MessageFlow then
 * resolves the feed from ChatType. The injected Conversations panel is told to drop its
 * subscriptions when the view closes.
 */
using System;
using Services.ChatService;
using Services.Network;
using Services;
using Ui.Base;
using Ui.Chat.Conversations;
using Zenject;

namespace Ui.Chat
{
    /// <summary>
    /// Which chat the chat window shows: the global or location chat, the list of conversations,
    /// or one conversation, which counts as read once shown.
    /// </summary>
    public class ChatViewModel : AViewModel
    {
        [Inject] private ChatService _chatService;
        [Inject] private ViewedPrivateChatMessagesService _viewedPrivateChatMessagesService;
        [Inject] private INetworkService _networkService;

        public event Action Changed = () => { };

        [Inject]
        public ConversationsPanelViewModel Conversations { get; private set; }

        public ChatType ChatType { get; private set; }
        public Conversation Conversation { get; private set; }

        /// <summary>
        /// Global and Local come from the chat service. Any other type, Private or Conversations,
        /// gives Conversation, which is null while the conversation list is shown.
        /// </summary>
        public MessageFlow MessageFlow
        {
            get
            {
                switch (ChatType)
                {
                    case ChatType.Global:
                        return _chatService.Global;
                    case ChatType.Local:
                        return _chatService.Local;
                    default:
                        return Conversation;
                }
            }
        }

        public void Show(ChatViewOptions viewOptions)
        {
            // A null options keeps the current type and conversation, so Show(null) re-applies the
            // same state and raises Changed again.
            ChatType = viewOptions != null ? viewOptions.ChatType : ChatType;
            Conversation = viewOptions != null ? viewOptions.Conversation : Conversation;
            // Private and Conversations are one choice, settled by Conversation: options (Private,
            // null) become Conversations, and options (Conversations, c) become Private with c.
            if (ChatType == ChatType.Private || ChatType == ChatType.Conversations)
            {
                ChatType = Conversation != null ? ChatType.Private : ChatType.Conversations;
            }

            if (ChatType == ChatType.Private)
            {
                // Conversation is non-null here because of the step above. Both marks are set on
                // every show, including repeated shows of the same conversation.
                _viewedPrivateChatMessagesService.SetLastViewDateTime(Conversation.Interlocutor.Id, DateTime.Now);
                _networkService.ReadMessages(Conversation.Interlocutor.Id);
            }

            Changed();
        }

        public void Show(ChatType chatType)
        {
            Show(new ChatViewOptions(chatType));
        }

        public void OpenConversation(Conversation conversation)
        {
            Show(new ChatViewOptions(ChatType.Private, conversation));
        }

        protected override void OnBeforeViewClosed()
        {
            Conversations.ProcessBeforeViewClosed();
        }
    }
}
