/*
 * Pairs an event id with a character's info, typed as GetChatMessagesResponse.CharacterInfo.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    public class CharacterJoinedEvent
    {
        [JsonProperty("eventId")] public int EventId;
        [JsonProperty("character")] public GetChatMessagesResponse.CharacterInfo Character;
    }
}
