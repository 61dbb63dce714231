/*
 * Zenject signal carrying StatsAnimationParameters to request a stat fly-in animation.
 */
using Ui.Item;
using Zenject;

namespace Services
{
    public class StatsFlyInAnimationRequaredSignal : Signal<StatsFlyInAnimationRequaredSignal, StatsAnimationParameters>
    {

    }
}
