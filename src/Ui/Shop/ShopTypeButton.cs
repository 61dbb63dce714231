/*
 * Selectable button whose ShopType, set in the inspector, tells ShopView which shop tab it
 * selects.
 */
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Shop
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public sealed class ShopTypeButton : SelectableButton 
    {
        [SerializeField] private ShopType _shopType;

        public ShopType ShopType => _shopType;
    }
}
