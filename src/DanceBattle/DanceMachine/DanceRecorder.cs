/*
 * Records every input event from the input source into a list. It subscribes in the constructor,
 * but events are stored only after Init has created the list.
 */
using System.Collections.Generic;
using DanceBattle.InputSource;

namespace DanceBattle.DanceMachine
{
    public class DanceRecorder : IDanceRecorder
    {
        private readonly IInputSource _inputSource;
        public  List<InputEvent>      RecordedDance { get; private set; }

        public DanceRecorder(IInputSource inputSource)
        {
            _inputSource = inputSource;
            Subscribe();
        }
        
        public void Init()
        {
            // A new list is made on each call, which drops whatever was recorded before.
            RecordedDance = new List<InputEvent>();
        }

        private void Subscribe()
        {
            _inputSource.InputEvent += InputSourceOnInputEvent;
        }

        private void InputSourceOnInputEvent(InputEvent inputEvent)
        {
            // Events that arrive before the first Init are dropped.
            if (RecordedDance == null)
                return;
            
            RecordedDance.Add(inputEvent);
        }
    }
}
