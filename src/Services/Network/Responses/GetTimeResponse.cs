/*
 * The payload carries a single value from the time key, held as an unsigned 64-bit integer.
 */
using System;
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetTimeResponse : AServerResponse<GetTimeResponse.GetTimeResponseData>
    {
        public class GetTimeResponseData
        {
            [JsonProperty("time")] 
            public ulong Time;
        }
    }
}
