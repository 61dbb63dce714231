/*
 * Declares four shop enums; only CurrencyType carries StringValue attributes, pairing each
 * currency with a string, while the other enums rely on implicit zero-based numbers.
 */
using Utils;

namespace Ui.Shop
{
    public enum CurrencyType
    {
        [StringValue("soft_value")] Coin,
        [StringValue("hard_value")] Buck,
        [StringValue("recycles")] Recycles
    }

    public enum ShopType
    {
        Shop,
        Gifts,
        Currency
    }
    
    public enum OfferType
    {
        Daily,
        Sets,
        Bucks,
        Coins
    }
    
    public enum BundleType
    {
        Free,
        Daily,
        Common,
        Uncommon,
        Firm,
        Design,
        Unique
    }
}
