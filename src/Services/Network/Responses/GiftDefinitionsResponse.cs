/*
 * Gives the shape of gift configuration: free and paid gift lists that share a base of id, button
 * and notification keys, order and content. The response's own type argument is string, and
 * GiftDefinitions is a standalone nested shape.
 */
using System.Collections.Generic;

namespace Services.Network.Responses
{
    public class GiftDefinitionsResponse: AServerResponse<string>
    {
        public class GiftDefinitions
        {
            /// <summary>
            /// Free gifts add only a cooldown integer to the shared fields.
            /// </summary>
            public class FreeGiftDefinition: GiftDefinition
            {
                public int cooldown;
            }

            /// <summary>
            /// Paid gifts add a price that holds both a soft_currency amount and a hard_currency
            /// amount.
            /// </summary>
            public class PaidGiftDefinition: GiftDefinition
            {
                public class PriceDefinition
                {
                    public int soft_currency;
                    public int hard_currency;
                }
                
                public PriceDefinition price;
            }

            public class GiftDefinition
            {
                public class GiftContentDefinition
                {
                    public string bundle_id;
                    public int amount;
                }

                public string gift_id;
                public string button_key;
                public string notification_key;
                public int order;
                /// <summary>
                /// content names one bundle by bundle_id, together with an amount.
                /// </summary>
                public GiftContentDefinition content;
            }
            public List<FreeGiftDefinition> Free;
            public List<PaidGiftDefinition> Paid;
        }
    }
}
