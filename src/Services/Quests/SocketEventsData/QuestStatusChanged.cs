/*
 * Server socket payload carrying a quest's new status.
 */
using Newtonsoft.Json;

namespace Services.Quests.SocketEventsData
{
    public class QuestStatusChanged
    {
        [JsonProperty("id")]
        public int Id;
        
        [JsonProperty("status")]
        public Status Status;
    }
}
