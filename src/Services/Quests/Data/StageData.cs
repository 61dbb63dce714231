/*
 * Describes one quest stage as received in JSON through Newtonsoft: its progress state at the top
 * level and its fixed rules in the nested Definition. Each field is bound by its JsonProperty key,
 * so field names can change freely but keys must match the incoming data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network.Responses;
using Utils.Serialization;
using MultiplayerService = Services.Network.Responses.MultiplayerService;

namespace Services.Quests.Data
{
    public class StageData
    {
        [JsonProperty("def")]
        public Definition Def;

        [JsonProperty("status")]
        public SocketEventsData.Status Status;

        [JsonProperty("amount")]
        public int Counter;

        /// <summary>
        /// Nullable, so a stage can carry no start time.
        /// </summary>
        [JsonProperty("started_ts")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime? StartTime;

        [JsonProperty("skip_price")]
        public int SkipPrice;

        public class Definition
        {
            [JsonProperty("sid")]
            public string Id;

            /// <summary>
            /// Rewards uses the responses-namespace type that the alias at the top of the file
            /// selects.
            /// </summary>
            [JsonProperty("rewards")]
            public MultiplayerService.CharacterLevelChangedResponse.Rewards Rewards;

            [JsonProperty("optional")]
            public bool Optional;

            [JsonProperty("negative")]
            public bool Negative;

            [JsonProperty("type")]
            public ActionType ActionType;

            [JsonProperty("target")]
            public List<string> ActionTarget;

            /// <summary>
            /// The target value for Counter, which is read from the amount key.
            /// </summary>
            [JsonProperty("count")]
            public int MaxCounterValue;

            [JsonProperty("is_skipable")]
            public bool Skipable;

            [JsonProperty("location")]
            public string LocationType;

            [JsonProperty("description")]
            public string Description;

            /// <summary>
            /// Nullable and read through a custom converter, so a stage can leave this empty.
            /// </summary>
            [JsonProperty("duration")]
            [JsonConverter(typeof(TimeSpanConverter))]
            public TimeSpan? Duration;

            [JsonProperty("quest_stage_graph")]
            public string DialogGraph;

            [JsonProperty("order")]
            public short Order;
        }
    }
}
