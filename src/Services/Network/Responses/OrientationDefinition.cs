/*
 * Describes a pattern's orientations. Each orientation names slots with placeholder and src
 * strings, and toggle entries with slot and placeholder.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class OrientationDefinition
    {
        [Serializable] 
        public sealed class Orientation
        {
            public string name;
            
            /// <summary>
            /// slots and toggle start empty, so absent keys give empty lists; orientations has no
            /// initialiser and stays null.
            /// </summary>
            public List<Slot> slots = new List<Slot>();
            public List<ToggleItem> toggle = new List<ToggleItem>();
        }

        [Serializable]
        public sealed class Slot
        {
            public string slot;
            public string placeholder;
            public string src;
        }

        [Serializable]
        public sealed class ToggleItem
        {
            public string slot;
            public string placeholder;
        }

        public string pattern_id;

        public List<Orientation> orientations; 
    }
}
