/*
 * Reports a dance round's number, an integer result and the win_type string.
 */
using System;
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    [Serializable]
    public class DanceRoundResultResponse
    {
        [JsonProperty("round")] public int Round;
        [JsonProperty("result")] public int Result;
        [JsonProperty("win_type")] public string WinType;
    }
}
