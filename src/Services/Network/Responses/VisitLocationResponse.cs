/*
 * Describes a visited location: grid size, floors, placed objects, characters, NPCs, a respawn
 * point, and top and bottom backgrounds.
 */
using System;
using System.Collections.Generic;
using Map;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class VisitLocationResponse : AServerResponse<VisitLocationResponse.VisitLocationData>
    {
        [Serializable]
        public sealed class VisitLocationData
        {
            public int grid_size_x;
            public int grid_size_y;
            
            /// <summary>
            /// Only floors is pre-initialised; objects, characters, npc and respawn stay null when
            /// their keys are absent.
            /// </summary>
            public List<FloorObjectData> floors = new List<FloorObjectData>();
            public MapObjectState[] objects;
            public CharacterState[] characters;
            public List<Npc.NpcData> npc;
            public Point respawn;

            public string top_background;
            public string bottom_background;
        }
        
        [Serializable]
        public sealed class Point
        {
            public int x;
            public int y;
        }
        
        [Serializable]
        public sealed class MapObjectState
        {
            public int id;
            public string item_id;
            /// <summary>
            /// Position arrives as strings here, unlike the int x and y of
            /// ObjectSetResponse.ObjectData, so numeric use needs parsing.
            /// </summary>
            public string x;
            public string y;
            public int rotation;
            /// <summary>
            /// Falls back to default when the payload omits pattern_id.
            /// </summary>
            public string pattern_id = "default";
        }

        /// <summary>
        /// This CharacterState holds only an id and float coords, and is a different type from
        /// GetCharacterStateResponse.CharacterState.
        /// </summary>
        [Serializable]
        public sealed class CharacterState
        {
            public int id;
            public Coords coords;
        }
        
        [Serializable]
        public sealed class Coords
        {
            public float x;
            public float y;
        }
    }
    
}
