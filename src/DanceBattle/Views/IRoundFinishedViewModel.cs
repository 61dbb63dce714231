/*
 * Holds the player and bot scores for a finished round, together with Show and Hide events and an
 * Unsubscribe call.
 */
using System;

namespace DanceBattle.Views
{
    public interface IRoundFinishedViewModel
    {
        int PlayerScore { get; }
        int BotScore { get; }
        event Action Show;
        event Action Hide;

        void Unsubscribe();
    }
}
