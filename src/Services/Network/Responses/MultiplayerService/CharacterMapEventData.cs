/*
 * Two map event payloads: one names only the character, and the other adds the character's coords
 * as a Unity Vector2Int.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Services.Network.Responses.MultiplayerService
{
    public class CharacterMapEventData
    {
        [JsonProperty("cid")] public int CharacterId;
    }
    
    public class CharacterMapMoveEventData
    {
        [JsonProperty("cid")] public int CharacterId;
        [JsonProperty("coords")] public Vector2Int Position;
    }
}
