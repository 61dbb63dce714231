/*
 * Reply listing character presets, each with an id, a localization key for the name, a gender and
 * a list of item ids. Every property has a private setter that Newtonsoft.Json fills through its
 * JsonProperty attribute.
 */
using System;
using System.Collections.Generic;
using Map.Objects.Characters;
using Newtonsoft.Json;
using Npc;

namespace Services.Network.Responses
{
    public sealed class GetPresetsDefinitionsResponse : AServerResponse<List<GetPresetsDefinitionsResponse.Preset>>
    {
        [Serializable]
        public sealed class Preset
        {
            [JsonProperty("preset_id")]
            public string PresetId { get; private set; }
            [JsonProperty("name_i18n_key")]
            public string ProfileNameLocalizationKey { get; private set; }
            /// <summary>
            /// The "sex" value is read through GenderConverter into CharacterGender.
            /// </summary>
            [JsonProperty("sex"), JsonConverter(typeof(GenderConverter))]
            public CharacterGender CharacterGender { get; private set; }
            [JsonProperty("items")]
            public List<ItemReceivedResponse.ItemId> Items { get; private set; }
        }
    }
}
