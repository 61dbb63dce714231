/*
 * Emits InputEvent values to subscribers and reports whether input is currently in progress.
 */
using System;

namespace DanceBattle.InputSource
{
    public interface IInputSource
    {
        event Action<InputEvent> InputEvent;

        bool InputInProgress { get; }
    }
}
