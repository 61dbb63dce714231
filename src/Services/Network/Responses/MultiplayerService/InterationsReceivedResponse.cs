/*
 * The actions key holds a list of objects, each giving its id under aid.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    public class InterationsReceivedResponse
    {
        public class Interaction
        {
            [JsonProperty("aid")] public string Id;
        }
        
        [JsonProperty("actions")] public List<Interaction> InterationIds;
    }
}
