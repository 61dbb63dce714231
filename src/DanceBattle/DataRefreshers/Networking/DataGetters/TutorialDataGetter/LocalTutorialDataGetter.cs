/*
 * Local tutorial getter; SetParams takes no arguments and answers through the base class's
 * GetData.
 */
using System.Collections.Generic;
using DataGetters;
using Services.Tutorial;

namespace DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter
{
  public class LocalTutorialDataGetter : ALocalDataGetter<Dictionary<string, List<Checkpoint>>>, ITutorialDataGetter
  {
    public void SetParams()
    {
      GetData();
    }
  }
}
