/*
 * The payload carries a single int named amount, with no renaming attributes.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public class SoftCurrencyPriceResponse : AServerResponse<SoftCurrencyPriceResponse.SoftCurrencyPriceResponseResult>
    {
        [Serializable]
        public class SoftCurrencyPriceResponseResult
        {
            public int amount;
        }
    }
}
