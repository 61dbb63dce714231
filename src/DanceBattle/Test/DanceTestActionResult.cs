/*
 * One server-side result row per dance action in a test run. The comparator reads TrackScoreAfter
 * as the running total to match against the client's sums.
 */
using Newtonsoft.Json;
using UnityEngine.Serialization;

namespace DanceBattle.Test
{
    [System.Serializable]
    public class DanceTestActionResult
    {
        /// <summary>
        /// Time has a private setter, so it is filled only through deserialization via its
        /// JsonProperty attribute.
        /// </summary>
        [JsonProperty("time")]
        public int Time { get; private set; }
        
        [JsonProperty("id")]
        public string Id;
        
        [JsonProperty("origin")]
        public Origin Origin ;
        
        [JsonProperty("score_mp")]
        public float ScoreMp;
        
        [JsonProperty("track_score_before")]
        public int TrackScoreBefore;
        
        [JsonProperty("offset")]
        public int Offset;
        
        [JsonProperty("accuracy_mp")]
        public float AccuracyMp;
        
        [JsonProperty("base_score")]
        public int BaseScore;
        
        [JsonProperty("difficulty_mp")]
        public float DifficultyMp;
        
        [JsonProperty("action_mp")]
        public float AcitonMp;
        
        [JsonProperty("compare_result")]
        public string CompareResult;
        
        [JsonProperty("p_score")]
        public int PScore;
        
        /// <summary>
        /// Running track score after this action, compared index by index with the client's
        /// SumScore.
        /// </summary>
        [JsonProperty("track_score_after")]
        public int TrackScoreAfter;
    }
}
