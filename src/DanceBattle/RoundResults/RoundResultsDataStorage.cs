/*
 * Keeps the battle's round counter and the list of round results, and works out the overall leader
 * and whether the battle is over. Adding a result raises RoundDataAddedd so views can redraw.
 */
using System.Linq;
using System.Collections.Generic;
using Utils;

namespace DanceBattle.RoundResults
{
    public class RoundResultsDataStorage
    {
        public const int MaxRounds = 1;
        private const int MinRounds = 1;

        public RoundResultsDataStorage()
        {
            // The round counter starts at 0 and becomes 1 when the first round starts.
            CurrentRound = new ObservedValue<int>(0);
            RoundsData = new List<RoundResultData>();
        }

        /// <summary>
        /// The event starts with an empty delegate, so AddRoundResult can raise it even when nobody
        /// listens.
        /// </summary>
        public event System.Action RoundDataAddedd = delegate { };

        public ObservedValue<int> CurrentRound { get; private set; }

        public List<RoundResultData> RoundsData { get; private set; }

        /// <summary>
        /// Counts round wins for each side; drawn rounds count for neither side. For example, a
        /// player win, a bot win and a draw give 1 against 1, so the result is Unknown.
        /// </summary>
        public RoundResultData.RoundWinnerType Leader
        {
            get
            {
                var botWinsCount = RoundsData.Count(it => it.RoundWinner == RoundResultData.RoundWinnerType.Bot);
                var playerWinsCount = RoundsData.Count(it => it.RoundWinner == RoundResultData.RoundWinnerType.Player);

                if (playerWinsCount > botWinsCount) return RoundResultData.RoundWinnerType.Player;

                if (botWinsCount > playerWinsCount) return RoundResultData.RoundWinnerType.Bot;

                return RoundResultData.RoundWinnerType.Unknown;
            }
        }

        public void AddRoundResult(RoundResultData roundResultData)
        {
            RoundsData.Add(roundResultData);
            RoundDataAddedd();
        }

        /// <summary>
        /// True when exactly one result is stored, or when either side has exactly one win. For
        /// example, after two drawn rounds it is false.
        /// </summary>
        public bool IsLastRound
        {
            get
            {
                if (RoundsData.Count == 1)
                    return true;

                var botWins = RoundsData.Count(x => x.RoundWinner == RoundResultData.RoundWinnerType.Bot);
                var playerWins = RoundsData.Count(x => x.RoundWinner == RoundResultData.RoundWinnerType.Player);
                if (botWins == 1 || playerWins == 1)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True only while exactly one result is stored.
        /// </summary>
        public bool BattleComplete => RoundsData.Count == 1;
    }
}
