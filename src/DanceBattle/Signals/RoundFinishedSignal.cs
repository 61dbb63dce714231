/*
 * Parameterless Zenject signal; the round-ended sound listener plays a sound when it fires.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class RoundFinishedSignal : Signal<RoundFinishedSignal>
    {
    }
}
