/*
 * One input as a time and an id string, serialized under the JSON keys "time" and "id"; both
 * values are set only by the constructor.
 */
using Newtonsoft.Json;

namespace DanceBattle.InputSource
{
    public class InputEvent
    {
        public InputEvent(int time, string eventData)
        {
            Time = time;
            EventData = eventData;
        }

        [JsonProperty("time")]
        public int Time { get; private set; }

        [JsonProperty("id")]
        public string EventData { get; private set; }
    }
}
