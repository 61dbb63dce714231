/*
 * Parameterless Zenject signal; its handlers receive no arguments.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class FinishViewShownSignal : Signal<FinishViewShownSignal>
    {
    }
}
