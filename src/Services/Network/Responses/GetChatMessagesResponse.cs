/*
 * Reply whose result is a list of chat messages. Each message has a message id and sender id,
 * text, a send time and the sender's character info.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Utils.Serialization;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetChatMessagesResponse : AServerResponse<List<GetChatMessagesResponse.ChatMessage>>
    {
        [Serializable]
        public class ChatMessage
        {
            public int message_id;
            public int sender_id;
            public string text;
            /// <summary>
            /// The "time" key is read through DateTimeConverter into SendedDate instead of the
            /// default date handling.
            /// </summary>
            [JsonProperty("time"), JsonConverter(typeof(DateTimeConverter))]
            public DateTime SendedDate;
            public CharacterInfo character;
        }

        /// <summary>
        /// Character summary that GetEventParticipantsResponse.EventParticipant also uses.
        /// </summary>
        [Serializable]
        public class CharacterInfo
        {
            public int cid;
            public string character_name;
            public int sex;
            public int level;
            public bool online;
            public string avatar;
            public string status;
            public string message;
        }
    }
}
