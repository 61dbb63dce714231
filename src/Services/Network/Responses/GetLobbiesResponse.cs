/*
 * Reply listing lobbies. Each Lobby extends a multiplayer location instance with a location name,
 * an update timestamp, an event and a lobby type.
 */
using System;
using System.Collections.Generic;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetLobbiesResponse : AServerResponse<List<GetLobbiesResponse.Lobby>>
    {
        [Serializable]
        public class Lobby : GetMultiplayerLocationsResponse.MultiplayerLocationInstance
        {
            public string locName;
            public double locUpdateTs;
            /// <summary>
            /// The @ prefix lets the field use the keyword name event, which also serves as its
            /// JSON key.
            /// </summary>
            public GetEventsResponse.Event @event;

            public string lobbyType;
        }
    }
}
