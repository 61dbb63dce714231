/*
 * Zenject signal carrying an ItemName and an integer.
 */
using Ui.Item;
using Zenject;

namespace Services
{
    public class StatFlyInAnimationFinishedSignal: Signal<StatFlyInAnimationFinishedSignal, ItemName, int>
    {
        
    }
}
