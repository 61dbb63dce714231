using System;
using System.Collections.Generic;
using System.Linq;
using Services.Network.Responses;
using Utils;
using Zenject;

namespace Services.ChatService
{
    /// <summary>
    /// One stream of chat messages, oldest first. Writing sends the text to the server; a message
    /// appears when it is added, from the server's answer or the socket.
    /// </summary>
    public abstract class MessageFlow
    {
        [Inject] private InterloctursStorage _interlocutors;

        protected readonly List<ChatMessage> MessagesList = new List<ChatMessage>();

        public event Action<ChatMessage> MessageAdded = message => { };
        public event Action RefreshNeeded = () => { };

        public IEnumerable<ChatMessage> Messages
        {
            get { return MessagesList; }
        }

        public ObservedValue<int> UnviewedChatMessagesCount { get; } = new ObservedValue<int>(0);

        /// <summary>
        /// Replaces the messages with the server's list.
        /// </summary>
        public void Init(IEnumerable<GetChatMessagesResponse.ChatMessage> messages)
        {
            MessagesList.Clear();
            MessagesList.AddRange(messages.OrderBy(it => it.SendedDate).Select(ToChatMessage));
            InvokeRefreshSignal();
        }

        public virtual void WriteMessage(string text)
        {
            SendMessage(text);
        }

        protected abstract void SendMessage(string text);

        /// <summary>
        /// Starts following the server's messages for this flow and loads what it has not yet.
        /// </summary>
        protected virtual void Subscribe()
        {
            OnMessagesGet();
        }

        protected virtual void Unsubscribe()
        {
        }

        protected virtual void OnMessagesGet()
        {
        }

        protected void AddMessage(ChatMessage message)
        {
            MessagesList.Add(message);
            MessageAdded(message);
        }

        protected ChatMessage ToChatMessage(GetChatMessagesResponse.ChatMessage message)
        {
            return new ChatMessage(_interlocutors.Get(message.character), message.text, message.SendedDate);
        }

        protected void InvokeRefreshSignal()
        {
            RefreshNeeded();
        }

        internal void Start()
        {
            Subscribe();
        }

        internal void Stop()
        {
            Unsubscribe();
        }
    }
}
