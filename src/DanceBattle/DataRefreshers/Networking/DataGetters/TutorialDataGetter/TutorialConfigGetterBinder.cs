/*
 * Closes GenericBinder over the local and network tutorial getters and the ITutorialDataGetter
 * interface they share.
 */
using System;
using Installers;
using Services.Tutorial;

namespace DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter
{
  [Serializable]
  public class
    TutorialConfigGetterBinder : GenericBinder<LocalTutorialDataGetter, NetworkTutorialDataGetter, ITutorialDataGetter>
  {
  }
}
