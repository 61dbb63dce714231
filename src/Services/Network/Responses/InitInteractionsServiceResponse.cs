/*
 * The payload lists the interaction sets found under the sets key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.CharactersInteractions;

namespace Services.Network.Responses
{
    public class InitInteractionsServiceResponse : AServerResponse<InitInteractionsServiceResponse.InitInteractionsServiceResponseData>
    {
        public class InitInteractionsServiceResponseData
        {
            /// <summary>
            /// Initialised empty, so a payload without sets still gives a non-null list.
            /// </summary>
            [JsonProperty("sets")] public List<InteractionsSet> AvaliableInteractionsIds = new List<InteractionsSet>();
        }
    }
}
