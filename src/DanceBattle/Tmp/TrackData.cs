using System.Collections.Generic;
using DanceBattle.TimeLine.DataModel;

namespace DanceBattle.Tmp
{
    /// <summary>
    /// One round's track: its length and sample timing in milliseconds, the action points, the
    /// music pieces per sample, and how the timeline shows it.
    /// </summary>
    public class TrackData
    {
        public TrackData(int trackDuration, List<int> timing, List<DanceActionPointData> points, List<List<string>> danceMusic,
            float visibleTimeLinePart, float crosshairPosition, int delta)
        {
            TrackDuration = trackDuration;
            Timing = timing;
            Points = points;
            DanceMusic = danceMusic;
            VisibleTimeLinePart = visibleTimeLinePart;
            CrosshairPosition = crosshairPosition;
            Delta = delta;
        }

        public int TrackDuration { get; private set; }
        public List<int> Timing { get; private set; }
        public List<DanceActionPointData> Points { get; private set; }
        public List<List<string>> DanceMusic { get; private set; }
        public float VisibleTimeLinePart { get; private set; }
        public float CrosshairPosition { get; private set; }
        public int Delta { get; private set; }
    }
}
