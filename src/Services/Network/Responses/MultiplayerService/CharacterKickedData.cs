/*
 * Gives a character id and its new location, using the same type and instance_id keys as
 * CharacterLocation.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    public class CharacterKickedData
    {
        [JsonProperty("type")] public string NewLocationType;
        [JsonProperty("instance_id")] public int NewLocationId;
        [JsonProperty("cid")] public int CharacterId;
    }
}
