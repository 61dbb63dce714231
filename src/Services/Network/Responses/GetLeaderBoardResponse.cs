/*
 * Reply whose result deserializes directly into LeaderBoardData.
 */
using Ui.Leaderboard;

namespace Services.Network.Responses
{
    public class GetLeaderBoardResponse : AServerResponse<LeaderBoardData>
    {
    }
}
