/*
 * Declares no members and takes OkResponse as its payload type argument.
 */
namespace Services.Network.Responses
{
    public class ObjectsLimitsResponse: AServerResponse<OkResponse>
    {
    }
}
