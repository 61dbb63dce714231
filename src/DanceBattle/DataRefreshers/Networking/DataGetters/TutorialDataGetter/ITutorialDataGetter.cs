/*
 * Delivers tutorial checkpoint lists grouped by string key through the inherited Data event, and
 * declares a parameterless SetParams.
 */
using System.Collections.Generic;
using DataGetters;
using Services.Tutorial;

namespace DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter
{
    public interface ITutorialDataGetter : IDataGetter<Dictionary<string, List<Checkpoint>>>
    {
        void SetParams();
    }
}
