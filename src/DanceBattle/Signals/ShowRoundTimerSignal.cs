/*
 * Zenject signal that passes one bool value to its listeners.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class ShowRoundTimerSignal : Signal<ShowRoundTimerSignal, bool>
    {
    }
}
