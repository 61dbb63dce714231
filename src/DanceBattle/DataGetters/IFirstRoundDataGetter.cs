/*
 * Supplies FirstRoundData through the inherited Data event and declares a parameterless SetParams.
 */
using DanceBattle.DataRefreshers.Networking.Data.RoundData;
using DanceBattle.InputSource;
using DataGetters;

namespace DanceBattle.DataGetters
{
    public interface IFirstRoundDataGetter : IDataGetter<FirstRoundData>
    {
        void SetParams();
    }
}
