/*
 * Reply whose result is read as a single string.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetBodyPartDefinitionsResponse : AServerResponse<string> {  }
}
