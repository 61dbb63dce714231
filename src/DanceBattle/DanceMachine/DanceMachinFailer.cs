/*
 * Fails dance points that closed without any input, using the service's current time. Init builds
 * a queue of deadlines from the timeline points, keeping their list order. Each deadline is the
 * point's time plus the right-hand part of the timeline delta. Tick checks only the head of the
 * queue, so the points are expected in time order. It does nothing before Init and nothing while
 * input is in progress. Points that were interacted with leave the queue without failing.
 */
using System;
using System.Collections.Generic;
using DanceBattle.InputSource;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.TimeService;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace DanceBattle.DanceMachine
{
    // Этот класс тикает по собственной шкале времени и если он обнаруживает что тайминг исходной программы и его программы не совпадает – фейлит точку.
    // Проверяется все точки, кроме тех, по которым было совершенно хотя бы одно действие. 
    public class DanceMachinFailer : ITickable
    {
        private struct TimePointPair
        {
            public int                  Time;
            public DanceActionPointModel Point;
        }

        public event Action<DanceActionPointModel> Faided = (a) => {};

        private readonly TimeLineModel  _timeLineModel;
        private readonly ITimeService   _timeService;
        private readonly IInputSource   _inputSource;
        /// <summary>
        /// Stays null until Init runs. Entries are consumed from the front, one per Tick at most.
        /// </summary>
        private List<TimePointPair>     _times;

        public DanceMachinFailer(TimeLineModel timeLineModel, ITimeService timeService, IInputSource inputSource)
        {
            _timeLineModel = timeLineModel;
            _timeService   = timeService;
            _inputSource   = inputSource;
        }

        public void Init(float offset)
        {
            _times = new List<TimePointPair>();
            foreach (var point in _timeLineModel.Points)
            {
                // This deadline is the end of the point's hit window. For example, Delta 100 and
                // offset 0.5 give FloorToInt(50) = 50, so a point at 2000 expires once the time
                // passes 2050.
                _times.Add(new TimePointPair { Point = point, Time = point.DanceActionPointData.Time +   Mathf.FloorToInt((_timeLineModel.Delta) * (1f-offset))});
            }
        }
        

        public void Tick()
        {
            // Holding off while input is in progress keeps a point from failing during an action
            // that may still reach it.
            if (_times == null || _times.Count == 0 || _inputSource.InputInProgress)
                return;
            
            // The comparison is strict, so at exactly the deadline the point is still open. Only
            // one point expires per tick, so a backlog drains over several frames.
            if (_timeService.CurrentTime > _times[0].Time)
            {
                var pair = _times[0];
                if (!pair.Point.InteractedAtLeastOnce)
                {
                    var pair2 = _times[0];
                    pair2.Point.Fail();
                    Faided(_times[0].Point);
                }
                // Removed whether it failed or not, so each point is judged only once.
                _times.RemoveAt(0);
            }
        }
    }
}
