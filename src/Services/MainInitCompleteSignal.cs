/*
 * Declares a Zenject signal type that carries no data beyond being fired.
 */
using Zenject;

namespace Services
{
    public class MainInitCompleteSignal : Signal<MainInitCompleteSignal>
    {
    }
}
