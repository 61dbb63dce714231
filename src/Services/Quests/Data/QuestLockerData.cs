using Newtonsoft.Json;

namespace Services.Quests.Data
{
    /// <summary>
    /// Short id, title and icon of a quest as sent by the server.
    /// </summary>
    public class QuestLockerData
    {
        /// <summary>
        /// Id
        /// </summary>
        [JsonProperty("qid")]
        public string Id;

        /// <summary>
        /// Quest Title
        /// </summary>
        [JsonProperty("title")]
        public string Title;

        /// <summary>
        /// Quest Icon
        /// </summary>
        [JsonProperty("icon")]
        public string Icon;
    }
}
