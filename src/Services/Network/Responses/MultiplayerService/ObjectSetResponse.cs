/*
 * Wraps one placed object under item, with its ids, integer grid position and rotation.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    public class ObjectSetResponse
    {
        public class ObjectData
        {
            public string item_id;
            public string pattern_id;
            public int x;
            public int y;
            public int rotation;
            public int id;
        }
        
        /// <summary>
        /// Created up front, so objectData is non-null when item is absent.
        /// </summary>
        [JsonProperty("item")] public ObjectData objectData = new ObjectData();
    }
}
