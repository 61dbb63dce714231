/*
 * Parameterless Zenject signal; firing it passes nothing to its listeners.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class StartCountDownTimerSignal : Signal<StartCountDownTimerSignal>
    {
    }
}
