/*
 * Holds the player's and the bot's score for one round and works out the round's winner from them.
 */
namespace DanceBattle.RoundResults
{
    public class RoundResultData
    {
        public enum RoundWinnerType
        {
            Player,
            Bot,
            Unknown
        }

        public RoundResultData(int playerScore, int botScore)
        {
            PlayerScore = playerScore;
            BotScore = botScore;
        }

        public int PlayerScore { get; private set; }

        public int BotScore { get; private set; }

        public bool IsDraw => PlayerScore == BotScore;

        /// <summary>
        /// A higher player score gives Player and a higher bot score gives Bot. Equal scores give
        /// Unknown, the same case as IsDraw. For example, 120 against 80 gives Player, and 80
        /// against 80 gives Unknown.
        /// </summary>
        public RoundWinnerType RoundWinner
        {
            get
            {
                if (PlayerScore > BotScore) return RoundWinnerType.Player;
                else if (PlayerScore < BotScore) return RoundWinnerType.Bot;
                return RoundWinnerType.Unknown;
            }
        }
    }
}
