/*
 * Classifies a hit by where it falls within a point's window. The hit becomes a percentage of the
 * window from IntervalCalculator and is matched to the first band whose half-open range contains
 * it. Init must supply the bands before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace DanceBattle.DanceMachine
{
    public class IntervalGetter
    {
        [Inject]
        private IntervalCalculator IntervalCalculator { get; set; }
        
        private List<IntervalData> _intervals;
        
        public void Init(List<IntervalData> intervals)
        {
            _intervals = intervals;
        }

        public IntervalData GetInterval(int hitTime, int pointTime)
        {
            var begin = IntervalCalculator.GetStartTime(pointTime);
            var end  = IntervalCalculator.GetEndTime(pointTime);
            // For example, point 1000 with Delta 200 gives a window of 900 to 1100, so a hit at
            // 950 gives 25.
            var value = ((float) (hitTime - begin) / (end - begin)) * 100;

            foreach (var intervalData in _intervals)
            {
                if (value >= intervalData.Beginig && value < intervalData.End)
                {
                    return intervalData;
                }
            }

            // The band ranges exclude their upper bound, so a value equal to the last band's End,
            // such as a hit at exactly 100, is matched here.
            var last = _intervals.Last();
            if (Mathf.Approximately(last.End, value))
            {
                return last;
            }

            // This is reached for hits outside every band, including hits before the window
            // (negative values) or after it.
            throw new ArgumentOutOfRangeException();
        }
    }
}
