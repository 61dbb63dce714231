/*
 * The payload holds the int under request_id, mapped by a fully qualified JsonProperty.
 */
namespace Services.Network.Responses
{
    public class PairRequestResponse : AServerResponse<PairRequestResponse.PairRequestResponseData>
    {
        public class PairRequestResponseData
        {
            [Newtonsoft.Json.JsonProperty("request_id")]
            public int RequestId;
        }
    }
}
