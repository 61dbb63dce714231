/*
 * Replays a supplied list of input events against the clock. Init hands over the list, StartSignal
 * enables playback and RoundFinishedSignal disables it. While playback is enabled, each Tick looks
 * at the first remaining event; once the current time reaches its Time, the event is raised and
 * removed. At most one event fires per tick, and the list is read in its given order, not sorted.
 * InputInProgress is always false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DanceBattle.Signals;
using DanceBattle.TimeService;
using UnityEngine;
using Zenject;

namespace DanceBattle.InputSource
{
    public class InputPlayer : IInputSource, ITickable
    {
        private readonly ITimeService _timeService;
        private readonly StartSignal _startSignal;
        private readonly RoundFinishedSignal _roundFinishedSignal;

        /// <summary>
        /// Played events are removed from this same list reference, so the list passed to Init
        /// shrinks as playback goes on.
        /// </summary>
        private List<InputEvent> _inputEvents;
        private bool _isDanceBattleStarted;

        public event Action<InputEvent> InputEvent = a => {};

        public InputPlayer(ITimeService timeService, StartSignal startSignal, RoundFinishedSignal roundFinishedSignal)
        {
            _roundFinishedSignal = roundFinishedSignal;
            _timeService = timeService;
            _startSignal = startSignal;
            _startSignal.Listen(DanceBattleStartedSignalHandler);
            _roundFinishedSignal.Listen(DanceBattleFinishedSignalHandler);
        }

        public bool InputInProgress => false;

        public void Init(List<InputEvent> inputEvents)
        {
            _inputEvents = inputEvents;
        }

        private void DanceBattleStartedSignalHandler()
        {
            _isDanceBattleStarted = true;
        }

        private void DanceBattleFinishedSignalHandler()
        {
            _isDanceBattleStarted = false;
        }

        public void Tick()
        {
            if(!_isDanceBattleStarted)
                return;
            
            var evt = _inputEvents?.FirstOrDefault();
            if (evt != null)
            {
                // An early first event blocks all later ones, even if those are already due.
                if (_timeService.CurrentTime < evt.Time)
                    return;
                
                InputEvent(evt);
                _inputEvents.Remove(evt);
                
                if(Application.isEditor)
                    Debug.Log($"InputEvent for {evt.Time} is invoked in {_timeService.CurrentTime}: ");
            }
        }
    }
}
