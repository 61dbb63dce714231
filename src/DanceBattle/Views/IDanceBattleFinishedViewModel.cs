/*
 * Presents the end of a dance battle: a Show event, the player and bot scores, the leading side as
 * a RoundWinnerType, the rewards from a level-change response, a rating, and a Finish call.
 */
using System;
using static DanceBattle.RoundResults.RoundResultData;
using Services.Network.Responses.MultiplayerService;

namespace DanceBattle.Views
{
    public interface IDanceBattleFinishedViewModel
    {
        event Action Show;
        int PlayerScore { get; }
        int BotScore { get; }
        RoundWinnerType Leader { get; }
        CharacterLevelChangedResponse.Rewards Rewards { get; }
        int Rating { get; }

        void Finish();
    }
}
