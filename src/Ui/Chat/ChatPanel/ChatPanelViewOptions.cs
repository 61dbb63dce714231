/*
 * Carries the message flow a chat panel shows and, optionally, one message to scroll to and
 * highlight; both default to null.
 */
using Services.ChatService;
using Ui.Base;

namespace Ui.Chat.ChatPanel
{
    public class ChatPanelViewOptions : IViewOptions
    {
        public MessageFlow MessageFlow { get; private set; }
        public Services.ChatService.ChatMessage ChatMessage { get; private set; }

        public ChatPanelViewOptions(MessageFlow messageFlow = null, Services.ChatService.ChatMessage chatMessage = null)
        {
            MessageFlow = messageFlow;
            ChatMessage = chatMessage;
        }
    }
}
