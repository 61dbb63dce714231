/*
 * Reads the first touch every frame and turns each press into one input event. A press records its
 * start position and fires in-progress true. On release, or once the hold passes _timeout, the
 * drag is sent as the tap id if it is short, or as the AngleConverter value of its direction,
 * together with the hold time in milliseconds. In-progress false is then fired. After a timeout,
 * _overHold blocks a new press until the finger lifts.
 */
using DanceBattle.InputSource;
using UnityEngine;
using Zenject;

namespace ModestTree
{
    using Input = UnityEngine.Input;

    public class NewInputAgent : MonoBehaviour
    {
        [SerializeField] private AngleConverter _angleConverter;
        [SerializeField] private float _timeout;
        [SerializeField] private float _minOffsetForSwipe;
        [SerializeField] private string _tapId;
        
        [Inject] private DanceBattle.Signals.InputSignal _inputSignal;
        [Inject] private InputInProgressSignal _inputInProgressSignal;
        
        private Vector2 _beginingPosition;
        private Vector2 _endPosition;
        private float _time;
        private bool _inProgress;
        private bool _overHold;

        private void Update()
        {
            
            if (IsPointerDown)
            {
                _endPosition = PointerPosition;
                if (!_inProgress && !_overHold)
                {
                    StartInput();
                }
                else
                {
                    // Time builds up only on frames after the start frame, since StartInput resets
                    // it to 0.
                    _time += Time.deltaTime;
                    // With _timeout 0.5, the input finishes on the first frame after 0.5 s of
                    // holding. _overHold then keeps later frames from starting again, and
                    // _inProgress being false keeps them from finishing again.
                    if (_time > _timeout && _inProgress)
                    {
                        _overHold = true;
                        FinishInput();
                    }
                }

            }
            else
            {
                // Lifting the finger clears the hold block, so the next press can start a new
                // input.
                _overHold = false;
                if (_inProgress)
                {
                    FinishInput();
                }
            }
        }

        private void StartInput()
        {
            _time = 0;
            _inProgress = true;
            _beginingPosition = PointerPosition;
            _inputInProgressSignal.Fire(true);
        }

        private void FinishInput()
        {
            var distance = (_endPosition - _beginingPosition).magnitude;
            // With _minOffsetForSwipe 50, a drag from (100,100) to (100,180) covers 80, so it
            // counts as a swipe with direction (0,80), an angle of 90.
            var eventId = distance < _minOffsetForSwipe
                ? _tapId
                : _angleConverter.GetAssociatedValue(_endPosition - _beginingPosition);
            
            // Seconds are converted to whole milliseconds and truncated: 0.4567 s gives 456.
            _inputSignal.Fire(eventId, (int) (_time * 1000));
            _inProgress = false;
            _inputInProgressSignal.Fire(false);
        }

        /// <summary>
        /// Only touch index 0 is read; mouse input is not.
        /// </summary>
        private static bool IsPointerDown => Input.touchCount > 0 &&
                                             Input.GetTouch(0).phase != TouchPhase.Ended &&
                                             Input.GetTouch(0).phase != TouchPhase.Canceled;
        private static Vector2 PointerPosition => Input.GetTouch(0).position;
    }
}
