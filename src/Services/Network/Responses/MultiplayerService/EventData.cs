/*
 * An event payload with the event id, end time, user id and character id; end_ts keeps its wire
 * name and is a double.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    public class EventData
    {
        [JsonProperty("eventId")] public int EventId;
        [JsonProperty("end_ts")] public double end_ts;
        [JsonProperty("uid")] public int UserId;
        [JsonProperty("cid")] public int CharacterId;
    }
}
