/*
 * Describes a placeable static map object as read from JSON: its obstacle mask, grid size in
 * cells, the cells listed as empty, an interior type string and whether it may be flipped.
 */
using System.Collections.Generic;
using Map.Obstacles;
using Newtonsoft.Json;
using UnityEngine;
using Utils.Serialization;

namespace Map.Objects.Static.Definitions
{
    public class StaticObjectDefinition : AItemDefinition
    {
        /// <summary>
        /// Read from the obstacle_type key through ObstacleMaskConverter rather than through
        /// default handling.
        /// </summary>
        [JsonProperty("obstacle_type")]
        [JsonConverter(typeof(ObstacleMaskConverter))]
        public ObstacleMask ObstacleMask { get; private set; }

        [JsonProperty("grid_size_x")]
        public int Width { get; private set; }

        [JsonProperty("grid_size_y")]
        public int Height { get; private set; }

        [JsonProperty("empty_cells")]
        public List<Vector2Int> FreeCells { get; private set; }
        
        [JsonProperty("interior_type")]
        public string Type { get; private set; }
        
        [JsonProperty("flipable")]
        public bool Flipable { get; private set; }
    }
}
