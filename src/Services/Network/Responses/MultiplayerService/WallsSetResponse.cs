/*
 * Wall item and pattern ids with a float server_ts, the same shape as FloorSetResponse.
 */
namespace Services.Network.Responses.MultiplayerService
{
    public class WallsSetResponse
    {
        public string item_id;
        public string pattern_id;
        public float server_ts;
    }
}
