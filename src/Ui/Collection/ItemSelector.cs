/*
 * Reinitable selector whose buttons carry sprite values.
 */
namespace Ui.Collection
{
    using Ui.Utils.ASelector;
    using UnityEngine;

    public class ItemSelector : AReinitableSelector<ItemSelectorButtonView, Sprite>
    {
    }
}
