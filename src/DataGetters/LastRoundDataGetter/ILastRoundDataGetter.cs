/*
 * Delivers BattleResultsData through Data, with SetParams taking the input events and a total.
 */
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.Data;
using DanceBattle.InputSource;

namespace DataGetters.LastRoundDataGetter
{
    public interface ILastRoundDataGetter : IDataGetter<BattleResultsData>
    {
        void SetParams(List<InputEvent> input, int total);
    }
}
