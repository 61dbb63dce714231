/*
 * Holds one floor tile's record as read from JSON: a numeric id, definition and pattern keys, a
 * grid position, a rotation index and a size in cells.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Map
{
    public class FloorObjectData
    {
        [JsonProperty("id")]
        public int Id;
        
        [JsonProperty("item_id")]
        public string DefId;
        
        [JsonProperty("pattern_id")]
        public string Pattern;

        [JsonProperty("coordinates")]
        public Vector2Int Coordinates;

        [JsonProperty("rotation")]
        public int Rotation;

        /// <summary>
        /// FloorViewModel adds Width and Height to Coordinates to find the tile's far corners.
        /// </summary>
        [JsonProperty("width")]
        public int Width;

        [JsonProperty("height")]
        public int Height;
    }
}
