/*
 * Zenject signal with no payload; LocationService listens to it to drop its subscriptions before
 * the main scene goes away.
 */
using Zenject;

namespace Services
{
    public class MainSceneIsGoingToDestroySignal : Signal<MainSceneIsGoingToDestroySignal>
    {
    }
}
