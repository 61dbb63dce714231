/*
 * Shape of the JSON test config that the runner loads. The timeline, inputs and difficulty
 * multiplier are passed to both the test player and the data getter.
 */
using System.Collections.Generic;
using DanceBattle.InputSource;
using DanceBattle.Networking.RoundData;
using Newtonsoft.Json;

namespace DanceBattle.Test
{
    public class DanceTestConfig
    {
        [JsonProperty("timeline")] 
        public List<SampleData> TimeLine { get; set; }

        [JsonProperty("user_actions")] 
        public List<InputEvent> Input { get; set; }

        [JsonProperty("difficulty_mp")]
        public float ComplexityMulti { get; set; }
        
        [JsonProperty("result")] 
        public List<TestDanceLogger.TestData> Results { get; set; }
    }
}
