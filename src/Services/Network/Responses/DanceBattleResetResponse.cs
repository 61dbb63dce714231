/*
 * Reply to a dance battle reset. The result's "type", "instance_id" and "rating" keys fill
 * read-only properties, whose private setters Newtonsoft.Json reaches through JsonProperty.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    public class DanceBattleResetResponse 
        : AServerResponse<DanceBattleResetResponse.DanceBattleResetResponseData>
    {
        public class DanceBattleResetResponseData
        {
            [JsonProperty("type")]
            public string LocationType { get; private set; }
            [JsonProperty("instance_id")]
            public int LocationId { get; private set; }
            [JsonProperty("rating")]
            public int Rating { get; private set; }
        }
    }
}
