/*
 * A timeline point read from JSON: an action id and an integer time, set through JsonProperty.
 */
using Newtonsoft.Json;

namespace DanceBattle.TimeLine.DataModel
{
    public class DanceActionPointData
    {
        [JsonProperty("id")]
        public string Id { get; private set; }
        
        [JsonProperty("time")]
        public int Time { get; private set; }
    }
}
