/*
 * Zenject signal that passes a single bool to each handler when fired.
 */
using Zenject;

namespace DanceBattle.Signals
{
    public class ShowDebugHUDSignal : Signal<ShowDebugHUDSignal, bool>
    {
    }
}
