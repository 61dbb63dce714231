/*
 * Parameterless Zenject signal type with no payload for its handlers.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class StartSignal : Signal<StartSignal>
    {
    }
}
