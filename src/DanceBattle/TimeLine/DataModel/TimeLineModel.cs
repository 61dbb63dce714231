/*
 * Holds the track timeline: sorted point models, track duration, timing list, display values and
 * Delta, the spacing between points. Init must run before Points or Timing are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DanceBattle.TimeLine.DataModel
{
    public class TimeLineModel
    {
        private readonly DanceActionPointModel.Factory _danceActionPointModelFactory;

        public TimeLineModel(DanceActionPointModel.Factory danceActionPointModelFactory)
        {
            _danceActionPointModelFactory = danceActionPointModelFactory;
        }
        
        public int Delta { get; private set; }

        public List<DanceActionPointModel> Points { get; private set; }
        
        
        public int TrackDuration { get; private set; }
        public List<int> Timing { get; private set; }
        public float VisibleTimeLinePart { get; private set; }
        public float CrosshairPosition { get; private set; }

        public void Init(IEnumerable<DanceActionPointData> danceActionPointModels, int trackDuration, List<int> timing, float visibleTimeLinePart, float crosshairPosition, int delta)
        {
            TrackDuration = trackDuration;
            Timing = timing;
            // The factory creates a model for every input point before duplicates are removed.
            Points = danceActionPointModels
                .OrderBy(it => it.Time)
                .Select(it => _danceActionPointModelFactory.Create(it))
                .ToList();
            
            // Keeps one point per time. OrderBy is stable and GroupBy keeps first-seen order, so
            // the list stays sorted and the earliest-listed point at a given time wins.
            Points = Points.GroupBy(x => x.DanceActionPointData.Time).Select(x => x.First()).ToList();
            
            if (delta != 0)
            {
                Delta = delta;
            }
            else
            {
                // With fewer than two points, Delta stays int.MaxValue. Otherwise it is the
                // smallest gap: times 100, 250 and 300 give gaps of 150 and 50, so Delta is 50.
                Delta = int.MaxValue;
                for (int i = 1; i < Points.Count; i++)
                {
                    Delta = Math.Min(Delta, Points[i].DanceActionPointData.Time - Points[i - 1].DanceActionPointData.Time);
                }
            }

            VisibleTimeLinePart = visibleTimeLinePart;
            CrosshairPosition = crosshairPosition;
        }

    }

    
}
