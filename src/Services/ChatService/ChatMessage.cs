/*
 * Immutable chat message: who sent it, the text and the send time, all set only through the
 * constructor.
 */
using System;

namespace Services.ChatService
{
    public class ChatMessage
    {
        public ChatMessage(Interlocutor interlocutor, string text, DateTime sendedDate)
        {
            Interlocutor = interlocutor;
            Text = text;
            SendedDate = sendedDate;
        }

        public Interlocutor Interlocutor { get; private set; }
        public string Text { get; private set; }
        public DateTime SendedDate { get; private set; }
    }
}
