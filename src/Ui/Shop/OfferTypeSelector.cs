/*
 * Binds the generic selector to OfferType values, which ShopView uses to scroll offers.
 */
using Ui.Utils.ASelector;

namespace Ui.Shop
{
    public class OfferTypeSelector : ASelector<OfferTypeSelectorButton, OfferType>
    {
    }
}
