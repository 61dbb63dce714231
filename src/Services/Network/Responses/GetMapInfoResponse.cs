/*
 * Reply listing locations, each with a name, an availability flag and a message string.
 */
using System;
using System.Collections.Generic;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetMapInfoResponse : AServerResponse<List<GetMapInfoResponse.LocationDefinition>>
    {
        [Serializable]
        public sealed class LocationDefinition
        {
            public string location_name;
            public bool available;
            public string message;
        }
    }
}
