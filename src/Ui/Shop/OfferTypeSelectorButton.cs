/*
 * Selector button carrying one OfferType value for OfferTypeSelector.
 */
using Ui.Utils.ASelector;

namespace Ui.Shop
{
    public class OfferTypeSelectorButton : ASelectorButton<OfferType>
    {
    }
}
