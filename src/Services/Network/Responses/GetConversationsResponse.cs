/*
 * Reply listing conversations. Each Conversation is a ChatMessage with an added unread_count.
 */
using System;
using System.Collections.Generic;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetConversationsResponse : AServerResponse<List<GetConversationsResponse.Conversation>>
    {
        [Serializable]
        public class Conversation : GetChatMessagesResponse.ChatMessage
        {
            public int unread_count;
        }
    }
}
