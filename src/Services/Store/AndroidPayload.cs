/*
 * Receives the "json" and "signature" fields of a store receipt payload.
 */
using Newtonsoft.Json;

namespace Services.Store
{
    internal class AndroidPayload
    {
        [JsonProperty("json")]
        public string Receipt;

        [JsonProperty("signature")]
        public string Signature;
    }
}
