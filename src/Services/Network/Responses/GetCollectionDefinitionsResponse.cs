/*
 * Reply whose result is read as a single string.
 */
namespace Services.Network.Responses
{
    public class GetCollectionDefinitionsResponse : AServerResponse<string> { }
}
