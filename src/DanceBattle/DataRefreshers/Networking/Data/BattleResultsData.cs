/*
 * Holds the result of a battle: the player's score, the rating value and a rewards object. All
 * three are set once in the constructor.
 */
using Services.Network.Responses.MultiplayerService;
using UnityEngine;

namespace DanceBattle.DataRefreshers.Networking.Data
{
    public class BattleResultsData
    {
        public BattleResultsData(CharacterLevelChangedResponse.Rewards rewards, int rating, int playerScore)
        {
            Rating = rating;
            PlayerScore = playerScore;
            Rewards = rewards;
        }
        public int                             PlayerScore        { get; private set; }
        public CharacterLevelChangedResponse.Rewards   Rewards   { get; private set; }
        public int                                Rating   { get; private set; }
    }
}
