/*
 * Origin of a server test result: an id plus left, right and center floats. Center is read from
 * the JSON key "origin".
 */
using Newtonsoft.Json;

namespace DanceBattle.Test
{
    [System.Serializable]
    public class Origin
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("left")]
        public float Left;

        [JsonProperty("right")]
        public float Right;
        
        [JsonProperty("origin")]
        public float Center;
    }
}
