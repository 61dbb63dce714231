/*
 * Recorder contract with an Init step and the recorded dance as a list of InputEvent items.
 */
using System.Collections.Generic;
using DanceBattle.InputSource;

namespace DanceBattle.DanceMachine
{
    public interface IDanceRecorder
    {
        void Init();

        List<InputEvent> RecordedDance { get; }
    }
}
