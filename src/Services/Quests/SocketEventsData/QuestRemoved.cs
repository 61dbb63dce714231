/*
 * Server socket payload naming a removed quest by id.
 */
using Newtonsoft.Json;

namespace Services.Quests.SocketEventsData
{
    public class QuestRemoved
    {
        [JsonProperty("id")] 
        public int Id;
    }
}
