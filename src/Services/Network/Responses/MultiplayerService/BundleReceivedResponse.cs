/*
 * One received bundle, with its bundleId and count, in the form listed in
 * BundleOpeningResponse.Bundles.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    public class BundleReceivedResponse
    {
        [JsonProperty("bundleId")] public string BundleId;
        [JsonProperty("amount")] public int Amount;
    }
}
