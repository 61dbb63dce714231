/*
 * Server response whose result maps string keys to lists of tutorial Checkpoint entries.
 */
using System.Collections.Generic;
using Services.Network.Responses;
using Services.Tutorial;

namespace DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter
{
  public class GetTutorialConfigResponse : AServerResponse<Dictionary<string, List<Checkpoint>>>
  {
    
  }
}
