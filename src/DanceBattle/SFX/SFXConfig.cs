/*
 * Root of the JSON sound config. It holds the list of listeners that SFXManager wires up.
 */
using Utils.Serialization;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DanceBattle.SFX
{
    public class SFXConfig
    {
        [JsonProperty("listeners")]
        [JsonConverter(typeof(PolymorphicListConverter<ASFXEventListener>))]
        public List<ASFXEventListener> Listeners { get; private set; }
    }
}
