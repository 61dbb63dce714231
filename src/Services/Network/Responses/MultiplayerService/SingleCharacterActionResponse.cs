/*
 * Pairs a cid with a single action string.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    public class SingleCharacterActionResponse
    {
        public int cid;
        public string action;
    }
}
