/*
 * A scoring band deserialized from JSON. Min and max bound a hit's position inside the window,
 * expressed as a percentage, and each band carries its multiplier, name key and style.
 */
using Newtonsoft.Json;

namespace DanceBattle.DanceMachine
{
    public class IntervalData
    {
        [JsonProperty("id")] public string Id     { get; private set; }
        [JsonProperty("min")]       public float Beginig { get; private set; }
        [JsonProperty("max")]       public float End  { get; private set; }
        [JsonProperty("multiplier")]public float Multiplyer{ get; private set; }
        [JsonProperty("name_i18n_key")]public string Name { get; private set; }
        [JsonProperty("style")]     public string Style { get; private set; }

        /// <summary>
        /// A multiplier of zero or below makes the band invalid.
        /// </summary>
        public bool Valid => Multiplyer > 0;
    }
}
