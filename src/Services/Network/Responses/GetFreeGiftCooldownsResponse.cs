/*
 * Reply whose result maps string keys to double values.
 */
using System.Collections.Generic;

namespace Services.Network.Responses
{
    public class GetFreeGiftCooldownsResponse
        : AServerResponse<Dictionary<string, double>>
    {
        
    }
}
