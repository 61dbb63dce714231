/*
 * Reply whose whole result is read as one string.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetAssetsRevisionResponse : AServerResponse<string> { }
}
