/*
 * SetParams loads FirstRoundData from a local resource and raises Data before returning.
 */
using DanceBattle.InputSource;

namespace DanceBattle.DataGetters
{
    public class LocalFirstRoundDataGetter : global::DataGetters.ALocalDataGetter<FirstRoundData>, IFirstRoundDataGetter
    {
        public void SetParams()
        {
            GetData();
        }
    }
}
