/*
 * Entry requirements read from JSON: a minimum dance rating and a list of quests, each with an id
 * and a title key to translate.
 */
namespace Ui.Leaderboard {
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    [Serializable]
    public class LeaderboardRequirements {
        [JsonProperty("dance_rating")] public int             MinRating;
        [JsonProperty("quests_ids")]   public List<QuestInfo> QuestInfos;

        [Serializable]
        public class QuestInfo {
            [JsonProperty("qid")]   public string Id;
            [JsonProperty("title")] public string TitleKey;
        }
    }
}
