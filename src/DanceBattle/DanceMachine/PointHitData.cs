/*
 * Bundles a dance point with the scoring band it was hit in and the input event that hit it. All
 * three values are set once in the constructor and are read-only afterwards.
 */
using DanceBattle.InputSource;
using DanceBattle.TimeLine.DataModel;

namespace DanceBattle.DanceMachine
{
    public class PointHitData
    {
        public PointHitData(DanceActionPointModel danceActionPointModel, IntervalData  intervalData, InputEvent inputEvent)
        {
            DanceActionPointModel = danceActionPointModel;
            IntervalData          = intervalData;
            InputEvent            = inputEvent;
        }

        public DanceActionPointModel DanceActionPointModel { get; private set; }
        public IntervalData          IntervalData          { get; private set; }
        public InputEvent            InputEvent            { get; private set; }
    }
}
