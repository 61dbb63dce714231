/*
 * Selector of pooled pattern buttons over customization items, adding nothing to its base.
 */
namespace Ui.ColorSelector
{
    using Customization;
    using Utils.ASelector;
    using Zenject;

    public class ItemPatternSelector : AReinitableSelector<ItemPatternButtonView, IItem>
    {
    }
}
