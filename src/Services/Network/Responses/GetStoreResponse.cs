/*
 * Describes the store: money and bundle offers as StoreItem arrays, plus gift entries. Fields keep
 * the wire key names because nothing renames them. StoreItem turns its money_type string into
 * MoneyTypeEnum each time that property is read.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    [System.Serializable]
    public class GetStoreResponse: AServerResponse<GetStoreResponse.GetStoreResponseResult>
    {
        [System.Serializable]
        public class GetStoreResponseResult
        {
            public StoreItem[] money;
            public StoreItem[] bundles;
            public Gift[] gifts;
        }
        [System.Serializable]
        public class Gift
        {
            public string icon_name;
            public string name_i18n_key;
            public string bundleId;
            public int amount;
        }

        [System.Serializable]
        public class StoreItem
        {
            public enum ItemTypeEnum
            {
                [Utils.StringValue("hard_currency")] HardCurrency,
                [Utils.StringValue("bundle")] Bundle
            }

            public enum MoneyTypeEnum
            {
                [Utils.StringValue("real")] Real,
                [Utils.StringValue("hard_currency")] HardCurrency,
                [Utils.StringValue("soft_currency")] SoftCurrency,
                Unknown
            }
            
            /// <summary>
            /// product_type is kept as a raw int and is not converted to ItemTypeEnum here.
            /// </summary>
            public int product_type;
            public string pid;
            public string money_type;
            public string icon;
            public string name_i18n_key;
            public int amount;
            public float price;
            
            /// <summary>
            /// Maps the three known strings exactly and case-sensitively; for example,
            /// soft_currency gives SoftCurrency. Any other value, including null or Real with a
            /// capital R, throws ArgumentOutOfRangeException instead of returning Unknown, so
            /// reading it on unchecked data needs a guard.
            /// </summary>
            public MoneyTypeEnum MoneyType
            {
                get
                {
                    switch (money_type)
                    {
                        case "real":
                            return MoneyTypeEnum.Real;
                        case "soft_currency":
                            return MoneyTypeEnum.SoftCurrency;
                        case "hard_currency":
                            return MoneyTypeEnum.HardCurrency;
                    }

                    throw new System.ArgumentOutOfRangeException("Unknown currency type");
                }
            }
        }
    }
}
