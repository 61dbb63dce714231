/*
 * Judges player input against the timeline's dance action points and reports each judged or failed
 * point through PointHitEvent. The machine ignores input until the init-ready signal builds its
 * DAPGetter with the accuracy config and Offset. After that, each input is matched to a point,
 * judged once and reported. Points failed by DanceMachinFailer are reported too, with no interval
 * data. CheatDanceRecorder instead yields a dance that hits every timeline point at its exact
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.DanceMachine;
using DanceBattle.InputSource;
using DanceBattle.Signals;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.TimeService;
using Services.Definitions;
using UnityEngine.Assertions.Must;
using Zenject;

namespace DanceBattle.DanceMachine
{
    public class CheatDanceRecorder : IDanceRecorder
    {
        private readonly TimeLineModel _timeLineModel;

        public CheatDanceRecorder(TimeLineModel timeLineModel)
        {
            _timeLineModel = timeLineModel;
        }

        public void Init()
        {
            
        }
        /// <summary>
        /// Builds one input per timeline point, with the point's own time and id, each time the
        /// property is read.
        /// </summary>
        public List<InputEvent> RecordedDance => _timeLineModel.Points.Select(it => new InputEvent(it.DanceActionPointData.Time,it.DanceActionPointData.Id )).ToList();
    }
    
    public class DanceMachine : IDanceMachine
    {
        /// <summary>
        /// Passed to both DAPGetter and DanceMachinFailer at Init, so the two share one offset.
        /// </summary>
        public const float Offset = 0.5f;
        private readonly IInputSource _inputSource;
        private readonly InitReadySignal _initReadySignal;
        private readonly TimeLineModel _timeLineDataModel;
        private readonly ITimeService _timeService;
        private readonly DefinitionService _definitionService;
        private readonly DanceMachinFailer _danceMachinFailer;
        private readonly IntervalGetter _intervalGetter;
        private DAPGetter _dapGetter;

        public DanceMachine(DefinitionService definitionService, InitReadySignal initReadySignal, IInputSource inputSource, TimeLineModel timeLineDataModel, ITimeService timeService, DanceMachinFailer danceMachinFailer, IntervalGetter intervalGetter)
        {
            _definitionService = definitionService;
            _initReadySignal = initReadySignal;
            _inputSource = inputSource;
            _timeLineDataModel = timeLineDataModel;
            _timeService = timeService;
            _danceMachinFailer = danceMachinFailer;
            _intervalGetter = intervalGetter;
            
            Subscribe();
        }

        public event Action<PointHitData> PointHitEvent = a => { };

        private void Subscribe()
        {
            _initReadySignal.Listen(Init);
            _inputSource.InputEvent += InputSourceOnInputEvent;
            _danceMachinFailer.Faided += DanceMachinFailerOnFaided;
        }

        private void Init()
        {
            _intervalGetter.Init(_definitionService.GetAccuracyConfig());
            _dapGetter = new DAPGetter(_timeLineDataModel.Points, _timeLineDataModel.Delta, Offset);
            _danceMachinFailer.Init(Offset);
        }

        private void Unsubscribe()
        {
            _initReadySignal.Unlisten(Init);
            _inputSource.InputEvent -= InputSourceOnInputEvent;
        }

        private void InputSourceOnInputEvent(InputEvent inputEvent)
        {
            // Input arriving before Init has run is dropped.
            if (_dapGetter == null)
            {
                return;
            }
            
            var dap  = _dapGetter.GetDAP(inputEvent.Time);
            
            if (dap == null)
            {
                return;
            }

            // A point takes only its first input; later inputs for it are ignored.
            if (dap.InteractedAtLeastOnce)
            {
                return;
            }
            
            // The action is applied before timing is judged; a time outside the valid interval
            // fails the point, and the hit event fires either way with the interval data.
            dap.ApplyAction(inputEvent.EventData);
            var intervalData = _intervalGetter.GetInterval(inputEvent.Time, dap.DanceActionPointData.Time);
            
            if (!intervalData.Valid)
            {
                dap.Fail();
            }
            PointHitEvent.Invoke(new PointHitData(dap, intervalData, inputEvent));
        }

        private void DanceMachinFailerOnFaided(DanceActionPointModel dap)
        {
            // Such hits carry a null interval and a synthetic input stamped with the current time.
            PointHitEvent.Invoke(new PointHitData(dap, null, new InputEvent(_timeService.CurrentTime, "dance machin failer")));
        }
    }
}
