/*
 * Holds the battle results. Setting them raises DanceResultSet, and ReturnedFromDanceBattle is
 * true while non-null results are stored.
 */
using DanceBattle.DataRefreshers.Networking.Data;

namespace DanceBattle.Services
{
    public class DanceBattleResultData
    {
        public event System.Action DanceResultSet = delegate {  };

        public BattleResultsData BattleResultsData
        {
            get { return _battleResultsData;}
            set
            {
                _battleResultsData = value;
                // Raised on every assignment, including assignments of null or of the same
                // results.
                DanceResultSet();
            }
        }

        public bool ReturnedFromDanceBattle => BattleResultsData != null;

        private BattleResultsData _battleResultsData;
    }
}
