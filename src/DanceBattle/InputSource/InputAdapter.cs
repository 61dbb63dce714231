/*
 * Turns signal traffic into input events. Each InputSignal (id, lag) becomes an InputEvent stamped
 * with the current time minus the lag. InputInProgressSignal flags are counted, so overlapping
 * inputs stay "in progress" until every true is matched by a false. Both listeners are attached in
 * PostInject, after construction.
 */
using System;
using DanceBattle.Signals;
using DanceBattle.TimeService;
using Zenject;

namespace DanceBattle.InputSource
{
    internal class InputAdapter : IInputSource
    {
        private readonly ITimeService _timeService;
        private readonly InputSignal _inputSignal;
        private readonly InputInProgressSignal _inputInProgressSignal;

        private int _inputInProgress;

        public event Action<InputEvent> InputEvent = a => {};

        public InputAdapter(ITimeService timeService, InputSignal inputSignal, InputInProgressSignal inputInProgressSignal)
        {
            _timeService = timeService;
            _inputSignal = inputSignal;
            _inputInProgressSignal = inputInProgressSignal;
        }

        public bool InputInProgress => _inputInProgress != 0;

        [Inject]
        private void PostInject()
        {
            _inputInProgressSignal.Listen(Listener);
            _inputSignal.Listen(DispatchInput);
        }

        private void Listener(bool value)
        {
            if (value) _inputInProgress++;
            else _inputInProgress--;
        }

        private void DispatchInput(string id, int lag)
        {
            // With CurrentTime 1000 and a lag of 40, the event is stamped at time 960.
            InputEvent(new InputEvent(_timeService.CurrentTime - lag, id));
        }
    }
}
