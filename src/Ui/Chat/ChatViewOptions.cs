using Services.ChatService;
using Ui.Base;

namespace Ui.Chat
{
    /// <summary>
    /// Opens the chat on a tab, on one conversation, with text ready in the input, or on one
    /// message to highlight.
    /// </summary>
    public class ChatViewOptions : IViewOptions
    {
        public ChatViewOptions(ChatType chatType, Conversation conversation = null, string message = "",
            Services.ChatService.ChatMessage chatMessage = null)
        {
            ChatType = chatType;
            Conversation = conversation;
            Message = message;
            ChatMessage = chatMessage;
        }

        public ChatType ChatType { get; private set; }
        public Conversation Conversation { get; private set; }
        public string Message { get; private set; }
        public Services.ChatService.ChatMessage ChatMessage { get; private set; }
    }
}
