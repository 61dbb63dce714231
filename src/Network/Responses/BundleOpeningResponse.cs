/*
 * Describes the result of opening a bundle: the items granted, converted items, further bundles
 * received and action names. ItemData turns its wire type into the inventory's ItemType through a
 * fixed table. Callers test IsInventoryItem before reading InventoryItemType.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Services.Network.Responses;
using Services.Network.Responses.MultiplayerService;
using Services.StuffObtainigService;

namespace Network.Responses
{
    [System.Serializable]
    public class BundleOpeningResponse
    {
        /// <summary>
        /// BodyPart is the first member, with value 0, so an item whose type field is absent ends
        /// up as BodyPart.
        /// </summary>
        [DataContract]
        public enum BundleItemType
        {
            /// <summary>
            /// The wire names are the inventory's item types; the mapping table below keys on these
            /// enum names.
            /// </summary>
            [EnumMember(Value = "bodyPart")] BodyPart,
            [EnumMember(Value = "object")] Object,
            [EnumMember(Value = "subject")] Subject,
            [EnumMember(Value = "currency")] Currency,
            [EnumMember(Value = "interaction")] Interaction,
            [EnumMember(Value = "card")] Card
        }

        public class ConvertedItemData
        {
            [JsonProperty("item")] public ItemData ItemData;
            [JsonProperty("converted")] public int ConvertedValue;
        }

        public class ItemData
        {
            [JsonProperty("item_id")] public string Id;
            [JsonProperty("amount")] public int Amount;
            [JsonProperty("pattern_id")] public string Pattern;
            [JsonProperty("type")] public BundleItemType BundleItemType;

            /// <summary>
            /// Currency and Card have no entry, so only BodyPart, Object, Subject and Interaction
            /// count as inventory items.
            /// </summary>
            private static readonly Dictionary<BundleItemType, ItemType> ItemTypeMapping = new Dictionary<BundleItemType, ItemType>()
            {
                {BundleItemType.BodyPart, ItemType.Bodypart},
                {BundleItemType.Object, ItemType.Object},
                {BundleItemType.Subject, ItemType.Subject},
                {BundleItemType.Interaction, ItemType.Interaction},
            };

            public bool IsInventoryItem => ItemTypeMapping.ContainsKey(BundleItemType);
            /// <summary>
            /// Indexes the table directly, so for Currency or Card it throws KeyNotFoundException;
            /// check IsInventoryItem first.
            /// </summary>
            public ItemType InventoryItemType => ItemTypeMapping[BundleItemType];
        }
        
        [JsonProperty("bundle_opened")] public string BundleOpened;

        [JsonProperty("items")] public List<ItemData> Items;
        
        [JsonProperty("converted")] public List<ConvertedItemData> Converted;
        
        [JsonProperty("bundles")] public List<BundleReceivedResponse> Bundles;
        
        /// <summary>
        /// Starts as an empty list, so a response without an actions key still gives a non-null
        /// list; Items, Converted and Bundles stay null when their keys are absent.
        /// </summary>
        [JsonProperty("actions")] public List<string> Actions = new List<string>();
        
        /// <summary>
        /// Exact, case-sensitive match on the literal gift; a null BundleOpened gives false.
        /// </summary>
        public bool IsGift => BundleOpened == "gift";
    }
}
