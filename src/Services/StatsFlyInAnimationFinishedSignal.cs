/*
 * Zenject signal carrying the ItemName whose fly-in animation finished.
 */
using Ui.Item;
using Zenject;

namespace Services
{
    public class StatsFlyInAnimationFinishedSignal: Signal<StatsFlyInAnimationFinishedSignal, ItemName>
    {
        
    }
}
