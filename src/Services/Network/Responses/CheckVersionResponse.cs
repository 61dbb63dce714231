/*
 * Reply to a version check: the result's "ok" and "new_available" flags map onto Ok and
 * NewAvailable.
 */
using System;
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class CheckVersionResponse : AServerResponse<CheckVersionData> { }

    [Serializable]
    public class CheckVersionData
    {
        [JsonProperty("ok")] public bool Ok;
        [JsonProperty("new_available")] public bool NewAvailable;
    }
}
