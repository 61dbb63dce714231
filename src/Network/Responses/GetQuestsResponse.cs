/*
 * Wraps the server's quest reply: its result takes the quest list from the "quests" key and a list
 * of strings from the "finished" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network.Responses;
using Services.Quests;

namespace Network.Responses
{
    public class GetQuestsResponse
        : AServerResponse<GetQuestsResponse.GetQuestsResponseData>
    {
        public class GetQuestsResponseData
        {
            [JsonProperty("quests")]
            public List<QuestData> Quests;
            [JsonProperty("finished")]
            public List<string> FinishedQuests;
        }
    }
}
