/*
 * Reply holding interaction definitions as one raw string from "definitions" and a parsed list of
 * InteractionsSet from "sets".
 */
using Newtonsoft.Json;
using Services.CharactersInteractions;
using System.Collections.Generic;

namespace Services.Network.Responses
{
    public class GetInteractionsDefinitionsResponse
        : AServerResponse<GetInteractionsDefinitionsResponse.GetInteractionsDefinitionsResponseData>
    {
        public class GetInteractionsDefinitionsResponseData
        {
            [JsonProperty("definitions")]
            public string Definitions;
            [JsonProperty("sets")]
            public List<InteractionsSet> InteractionSets;

        }
    }
}
