/*
 * Reply whose result maps string keys to integers.
 */
using System.Collections.Generic;

 namespace Services.Network.Responses
{
    public class GetObjectsLimitsResponse 
        : AServerResponse<Dictionary<string, int>>
    {
        
    }
}
