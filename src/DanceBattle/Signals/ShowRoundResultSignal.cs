/*
 * Parameterless Zenject signal whose handlers take no arguments.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class ShowRoundResultSignal : Signal<ShowRoundResultSignal>
    {
    }
}
