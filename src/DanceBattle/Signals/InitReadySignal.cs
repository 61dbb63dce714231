/*
 * Parameterless Zenject signal, declared by the test installer for its container.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class InitReadySignal : Signal<InitReadySignal>
    {
    }
}
