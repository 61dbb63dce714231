/*
 * Floor item and pattern ids, with a float server_ts.
 */
namespace Services.Network.Responses.MultiplayerService
{
    public class FloorSetResponse
    {
        public string item_id;
        public string pattern_id;
        public float server_ts;
    }
}
