/*
 * Reply listing multiplayer location instances, each with an id, a type, a players list of
 * integers and a player cap.
 */
using System;
using System.Collections.Generic;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetMultiplayerLocationsResponse :
        AServerResponse<List<GetMultiplayerLocationsResponse.MultiplayerLocationInstance>>
    {
        /// <summary>
        /// Left unsealed so that GetLobbiesResponse.Lobby can extend it.
        /// </summary>
        [Serializable]
        public class MultiplayerLocationInstance
        {
            public int locId;

            public string locType;
            public List<int> players;
            public int maxPlayers;
        }
    }
}
