/*
 * Reply whose result holds three strings, read from the "actions", "accuracy" and "multi" keys and
 * kept as strings rather than parsed objects.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    public class GetDanceBattleActionDefinitionsResponse 
        : AServerResponse<GetDanceBattleActionDefinitionsResponse.
            GetDanceBattleActionDefinitionsResponseData>
    {
        public class GetDanceBattleActionDefinitionsResponseData
        {
            [JsonProperty("actions")]
            public string Actions;
            [JsonProperty("accuracy")]
            public string Accuracy;
            [JsonProperty("multi")]
            public string Multi;
        }
    }
}
