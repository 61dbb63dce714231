/*
 * Deserialization target for a leaderboard response: the ranked players, the entry requirements,
 * the reward tiers, the finish time and the next update time. Newtonsoft maps each JSON key to the
 * member named in its JsonProperty, and both times are parsed by DateTimeConverter.
 */
namespace Ui.Leaderboard {
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Services.Network.Responses.Base;
    using global::Utils.Serialization;

    public class LeaderBoardData {
        [JsonProperty("players")] 
        public List<LeaderBoardPlayerData> Players { get; private set; }
        [JsonProperty("requirements")]
        public LeaderboardRequirements Requirementses;

        [JsonProperty("rewards")]                 
        public List<LeaderBoardRewardData> LeaderBoardRewardsData { get; private set; }

        [JsonProperty("time"),     JsonConverter(typeof(DateTimeConverter))]
        public DateTime    FinishDateTime     { get; private set; }

        [JsonProperty("update_ts"), JsonConverter(typeof(DateTimeConverter))]
        public DateTime    NextUpdateDateTime { get; private set; }
    }
}
