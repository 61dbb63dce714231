/*
 * Identifies a deleted location by the int under locId.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    public class LocationDeletedData
    {
        [JsonProperty("locId")] public int LocationId;
    }
}
