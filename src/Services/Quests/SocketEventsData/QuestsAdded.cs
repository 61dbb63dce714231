/*
 * Server socket payload listing newly added quests.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Services.Quests.SocketEventsData
{
    public class QuestsAdded
    {
        [JsonProperty("quests")]
        public List<QuestData> Quests;
    }
}
