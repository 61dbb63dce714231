/*
 * The payload carries only the new dance_rating, as an int.
 */
namespace Services.Network.Responses.MultiplayerService
{
    public class DanceRatingChangedResponse
    {
        public int dance_rating;
    }
}
