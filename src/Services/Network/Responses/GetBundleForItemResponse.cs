/*
 * Reply describing the bundle offered for an item. The result holds bundle and pack ids, an
 * integer price and product type, an icon string and a localization key for the name.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetBundleForItemResponse : AServerResponse<GetBundleForItemResponse.GetBundleForItemData>
    {
        [Serializable]
        public sealed class GetBundleForItemData
        {
            public string bundle_id;
            public int price;
            public int product_type;
            public string pack_id;
            public string icon;
            public string name_i18n_key;
        }
    }
}
