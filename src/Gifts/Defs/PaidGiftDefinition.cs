/*
 * Gift definition that adds a price, taken from the soft and hard currency amounts in the server's
 * paid-gift record.
 */
using Services.Network.Responses;

namespace Gifts.Defs
{
    public class PaidGiftDefinition : GiftDefinition
    {
        public PaidGiftDefinition(GiftDefinitionsResponse.GiftDefinitions.PaidGiftDefinition rawDef) : base(rawDef)
        {
            // Both currency amounts are copied from the raw price record into one immutable pair.
            Price = new PriceDefinition(rawDef.price.soft_currency, rawDef.price.hard_currency);
        }

        public PriceDefinition Price { get; private set; }

        public class PriceDefinition
        {
            public PriceDefinition(int soft, int hard)
            {
                Soft = soft;
                Hard = hard;
            }

            public int Soft { get; private set; }
            public int Hard { get; private set; }
        }
    }
}
