/*
 * Describes one quest as received in JSON through Newtonsoft: its instance state, its stages as
 * StageData, and a nested Defenition holding the quest's fixed texts, images, rewards and type.
 * Fields bind by JsonProperty key, so the keys, not the field names, must match the incoming data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network.Responses;
using Services.Quests.Data;
using Utils.Serialization;
using MultiplayerService = Services.Network.Responses.MultiplayerService;

namespace Services.Quests
{
    public class QuestData
    {
        [JsonProperty("id")]
        public int Id;

        [JsonProperty("def")]
        public Defenition Def;

        [JsonProperty("status")]
        public SocketEventsData.Status Status;

        [JsonProperty("stages")]
        public List<StageData> StagesData;

        /// <summary>
        /// These three are nullable, so a missing or null value in the JSON stays null rather than
        /// becoming zero.
        /// </summary>
        [JsonProperty("event_id")]
        public int? EventId;

        [JsonProperty("join_price")]
        public int? JoinPrice;

        [JsonProperty("create_price")]
        public int? CreatePrice;

        /// <summary>
        /// Keeps DateTime.MinValue when the JSON has no started_ts key, because the initializer
        /// runs before deserialization fills fields.
        /// </summary>
        [JsonProperty("started_ts")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime StartTime = DateTime.MinValue;

        /// <summary>
        /// QuestDefenition
        /// </summary>
        public class Defenition
        {
            [JsonProperty("qid")]
            public string QId;

            /// <summary>
            /// Rewards uses the responses-namespace type that the alias at the top of the file
            /// selects.
            /// </summary>
            [JsonProperty("rewards")]
            public MultiplayerService.CharacterLevelChangedResponse.Rewards Rewards;

            [JsonProperty("npc_icon_f")]
            public string NpcImageFemale;

            [JsonProperty("npc_icon_m")]
            public string NpcImageMale;

            [JsonProperty("icon_name")]
            public string Icon;

            [JsonProperty("title")]
            public string Title;

            [JsonProperty("description")]
            public string Descriptoion;

            [JsonProperty("reward_desc")]
            public string PassedDescriptoion;

            [JsonProperty("fail_desc")]
            public string FailedDescriptoion;

            /// <summary>
            /// This value is looked up in PriorityGetter's maps, which throw KeyNotFoundException
            /// for a type they lack.
            /// </summary>
            [JsonProperty("type")]
            public QuestType QuestType;

            [JsonProperty("duration")]
            [JsonConverter(typeof(TimeSpanConverter))]
            public TimeSpan? Duration;

            [JsonProperty("is_test")]
            public bool IsTest;

            [JsonProperty("is_special")]
            public bool IsSpecial;

            [JsonProperty("level")]
            public int Level;

            [JsonProperty("for_owner")]
            public bool ForOwner;

            [JsonProperty("graph_start")]
            public string StartDialogGraph;

            [JsonProperty("graph_finish")]
            public string FinishDialogGraph;
        }
    }
}
