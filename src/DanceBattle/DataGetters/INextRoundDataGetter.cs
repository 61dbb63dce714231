/*
 * Supplies RoundData through the inherited Data event, with SetParams taking the round number, the
 * input events and a total.
 */
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.Data.RoundData;
using DanceBattle.InputSource;
using DataGetters;

namespace DanceBattle.DataGetters
{
    public interface INextRoundDataGetter : IDataGetter<RoundData>
    {
        void SetParams(int round, List<InputEvent> input, int total);
    }
}
