/*
 * Server socket payload for one stage's update: its status, counter value and skip price, keyed by
 * quest id and stage id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Services.Quests.SocketEventsData
{
    public class StageStateChanged
    {
        [JsonProperty("id")]
        public int QuestId;
        
        [JsonProperty("skip_price")]
        public int SkipPrice;

        [JsonProperty("count")]
        public int CounterValue;

        [JsonProperty("stageId")]
        public string StageId;

        [JsonProperty("status")]
        public Status Status;

        private KeyValuePair<int, string> _id;
        public KeyValuePair<int, string> Id
        {
            get
            {
                // Built from QuestId and StageId on first read, then cached, so later edits to
                // those fields do not change it; a pair equal to default is rebuilt on each read.
                if (_id.Equals(default(KeyValuePair<int, string>)))
                    _id = new KeyValuePair<int, string>(QuestId, StageId);
                
                return _id;
            }
        }
    }
}
