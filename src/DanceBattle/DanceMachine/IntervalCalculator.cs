/*
 * Computes the start and end of a point's hit window from the timeline Delta. The offset is fixed
 * at 0.5, so the window is centred on the point. For example, Delta 200 and point 1000 give 900 to
 * 1100.
 */
using DanceBattle.TimeLine.DataModel;

namespace DanceBattle.DanceMachine
{
    public class IntervalCalculator
    {
        private readonly float _offset;
        private readonly TimeLineModel _timeLineModel;

        public IntervalCalculator(TimeLineModel timeLineModel)
        {
            _timeLineModel = timeLineModel;
            _offset = 0.5f;
        }

        public float GetStartTime(int pointTime)
        {
            return pointTime - _timeLineModel.Delta * _offset;
        }

        public float GetEndTime(int pointTime)
        {
            return pointTime + _timeLineModel.Delta * (1f - _offset);
        }
    }
}
