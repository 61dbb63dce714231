/*
 * Replays a recorded timeline and input stream offline through the dance scoring pipeline. RunTest
 * merges the sample timelines into the TimeLineModel, then initializes a DanceMachinFailer, the
 * ready signal and the score model. Before raising each recorded InputEvent, it moves
 * TestTimeService past every point whose interval has already closed and ticks the failer. A final
 * pass ticks past every point, so points that no input matched are also processed. Subscribers to
 * InputEvent receive the events in recorded order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.DanceMachine;
using DanceBattle.InputSource;
using DanceBattle.Networking.RoundData;
using DanceBattle.Score;
using DanceBattle.Signals;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.Tmp;
using UnityEngine;
using Zenject;

namespace DanceBattle.Test
{
    public class DanceTestPlayer : IInputSource
    {
        private readonly TimeLineModel _timeLineModel;
        private readonly ScoreDataModel _scoreDataModel;
        private readonly InitReadySignal _initReadySignal;
        private readonly TestTimeService _testTimeService;
        private readonly IntervalCalculator _intervalCalculator;
        private readonly DiContainer _container;

        /// <summary>
        /// Starts with a no-op handler, so Invoke works when nothing is subscribed.
        /// </summary>
        public event Action<InputEvent> InputEvent = _ => { };
        /// <summary>
        /// Always false for replayed input.
        /// </summary>
        public bool InputInProgress => false;

        public DanceTestPlayer(TimeLineModel timeLineModel, ScoreDataModel scoreDataModel, InitReadySignal initReadySignal, TestTimeService testTimeService, IntervalCalculator intervalCalculator, DiContainer container)
        {
            _timeLineModel = timeLineModel;
            _scoreDataModel = scoreDataModel;
            _initReadySignal = initReadySignal;
            _testTimeService = testTimeService;
            _intervalCalculator = intervalCalculator;
            _container = container;
        }

        /// <summary>
        /// Order matters here: the timeline and the failer are initialized and the ready signal is
        /// fired before the score model is set up and before any input is replayed.
        /// </summary>
        public List<DanceTestActionResult> RunTest(List<SampleData> samplesData, List<InputEvent> input, float ComplexityMulti)
        {
            var points = new List<DanceActionPointData>();
            foreach (var sampleData in samplesData)
            {
                // Timelines are appended in sample order; TimeLineModel.Init later sorts them by
                // time and keeps one point per time.
                points = points.Concat(sampleData.Timeline).ToList();
            }

            var isFake = 0.5f;
            var _track = new TrackData(0, new List<int>(), points, null, 0, isFake, 0);
            _timeLineModel.Init(_track.Points, 0, new List<int>(), 0, isFake, 0);

            var danceMachinFailer = _container.Resolve<DanceMachinFailer>();
            danceMachinFailer.Init(isFake);
            
            _initReadySignal.Fire();
            _scoreDataModel.Init(0, ComplexityMulti, 1, 0, 1);

            foreach (var inputEvent in input)
            {
                // The list is rebuilt from the start of the sorted timeline for every event, so
                // points ticked for an earlier event are ticked again. TakeWhile stops at the
                // first point whose interval end is not earlier than the event time.
                var prevPoints = _timeLineModel.Points.OrderBy(x => x.DanceActionPointData.Time)
                    .TakeWhile(x => _intervalCalculator.GetEndTime(x.DanceActionPointData.Time) < inputEvent.Time)
                    .ToList();
                foreach (var point in prevPoints)
                {
                    // One past the interval end puts the clock just after the window closes: an
                    // end time of 1200 sets CurrentTime to 1201.
                    _testTimeService.CurrentTime = (int)_intervalCalculator.GetEndTime(point.DanceActionPointData.Time) + 1;
                    danceMachinFailer.Tick();
                }
                InputEvent.Invoke(inputEvent);
            }
            
            // After all input, the clock is advanced past every point, so points with no matching
            // input still reach the failer.
            foreach (var point in _timeLineModel.Points)
            {
                _testTimeService.CurrentTime = (int) _intervalCalculator.GetEndTime(point.DanceActionPointData.Time) + 1;
                danceMachinFailer.Tick();
            }

            return null;
        }
    }
}
