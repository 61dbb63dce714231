/*
 * Reply whose result carries a single integer, read from the "queueId" key into QueuedId.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    public class ActionQueuedResponse 
        : AServerResponse<ActionQueuedResponse.ActionQueuedResponseData>
    {
        public class ActionQueuedResponseData
        {
            [JsonProperty("queueId")]
            public int QueuedId;
        }
    }
}
