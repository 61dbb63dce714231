/*
 * Zenject signal whose handlers receive a string argument and an int argument.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class InputSignal : Signal<InputSignal, string, int>
    {
    }
}
