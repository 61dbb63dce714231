/*
 * The payload is a single ok flag, which is false when the key is absent.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    public class OkResponse:AServerResponse<OkResponse.OkData>
    {
        public class OkData
        {
            [JsonProperty("ok")] public bool Ok;
        }
    }
}
