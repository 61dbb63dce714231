/*
 * Reply listing event participants. join_ts is nullable, so a missing or null join time stays null
 * instead of becoming zero.
 */
using System;
using System.Collections.Generic;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetEventParticipantsResponse : AServerResponse<List<GetEventParticipantsResponse.EventParticipant>>
    {
        [Serializable]
        public class EventParticipant
        {
            public double? join_ts;
            public int rating;
            public GetChatMessagesResponse.CharacterInfo character;
        }
    }
}
