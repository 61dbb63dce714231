/*
 * Finds the dance action point whose hit window contains a given time. The points are sorted by
 * time once, and each window runs from a point's time minus _deltaL to its time plus _deltaR. A
 * forward scan starts at _startIndex, and that index only moves ahead as windows are passed. Calls
 * should therefore come with non-decreasing times, because a point that has been skipped is never
 * checked again.
 */
using System.Collections.Generic;
using System.Linq;
using DanceBattle.InputSource;
using DanceBattle.TimeLine.DataModel;

namespace DanceBattle.DanceMachine
{
    public class DAPGetter
    {
        private readonly List<DanceActionPointModel> _danceActionPointModels;
        private readonly int _deltaL;
        private readonly int _deltaR;

        private int _startIndex;
        public DAPGetter(IEnumerable<DanceActionPointModel> danceActionPointModels, int delta, float offset)
        {
            _danceActionPointModels = danceActionPointModels
                                    .OrderBy(x => x.DanceActionPointData.Time)
                                    .ToList();

            // Both values are truncated by the int cast. For example, delta 101 and offset 0.5
            // give _deltaL 50 and _deltaR 50, so the extra unit is lost. Offset 0 puts the whole
            // window after the point's time.
            _deltaL = (int)(delta * (offset));
            _deltaR = (int)(delta * (1f-offset));

            _startIndex = 0;
        }

        public DanceActionPointModel GetDAP(int targetedTime)
        {
            for (var i = _startIndex; i < _danceActionPointModels.Count; i++)
            {
                var dap = _danceActionPointModels[i];

                var time  = dap.DanceActionPointData.Time;

                // The list is sorted, so once the time comes before this window it also comes
                // before every later window, and the scan can stop with null.
                if (targetedTime < time - _deltaL)
                {
                    return null;
                }

                if (targetedTime > time + _deltaR)
                {
                    // This window has fully passed, so later calls start after this point.
                    _startIndex = i+1;
                }

                if (targetedTime >= time - _deltaL && targetedTime <= time + _deltaR)
                {
                    return _danceActionPointModels[i];
                }

            }

            return null;
        }
    }
}
