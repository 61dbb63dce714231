/*
 * Reply carrying a character's inventory as three read-only collections of ItemTicket.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Services.Inventory;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetCharacterInventoryResponse
        : AServerResponse<GetCharacterInventoryResponse.InventoryData>
    {
        [Serializable]
        public sealed class InventoryData
        {
            /// <summary>
            /// The JSON "subjects" list is exposed as Clothes.
            /// </summary>
            [JsonProperty("subjects")] public ReadOnlyCollection<ItemTicket> Clothes;
            /// <summary>
            /// The "body" list lands in Bodyparts, and the "objects" list on the next line lands in
            /// Objects.
            /// </summary>
            [JsonProperty("body")] public ReadOnlyCollection<ItemTicket> Bodyparts;
            [JsonProperty("objects")] public ReadOnlyCollection<ItemTicket> Objects;
        }
    }
}
