/*
 * Local implementation of the next-round getter; SetParams takes the same arguments as the network
 * version and answers through the base class's GetData.
 */
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.Data.RoundData;
using DanceBattle.InputSource;
using DataGetters;

namespace DanceBattle.DataGetters
{
  public class LocalNextRoundDataGetter : ALocalDataGetter<RoundData>, INextRoundDataGetter
  {
    public void SetParams(int round, List<InputEvent> input, int total)
    {
      GetData();
    }
  }
}
