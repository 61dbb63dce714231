/*
 * Describes one dance battle action as read from JSON, with each property bound to a snake_case
 * key and filled by Json.NET through its private setter.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace DanceBattle
{
    public class DanceBattleActionDefinition
    {
        [JsonProperty("action_id")]
        public string Id { get; private set; }

        [JsonProperty("points")]
        public int Points { get; private set; }

        [JsonProperty("multiplier")]
        public float Multiplier { get; private set; }

        [JsonProperty("icon")]
        public string Icon { get; private set; }

        [JsonProperty("difficulty")]
        public int Difficulty { get; private set; }
        
        [JsonProperty("color")]
        public string Color { get; private set; }
    }
}
