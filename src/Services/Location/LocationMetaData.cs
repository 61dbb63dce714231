/*
 * Holds a location's display, zoom, sound and title settings as read from JSON through Newtonsoft
 * attributes. Colours go through a custom Color32 converter, and lockers are read as a polymorphic
 * list of ALocationLocker subtypes. A location counts as available only when every one of its
 * lockers is.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Services.Location.Lockers;
using UnityEngine;
using Utils.Serialization;

namespace Services.Location
{
    public class LocationMetaData
    {
        [JsonProperty("background_color_top"), JsonConverter(typeof(UnityColor32Converter))]
        public Color32 BackgroundColorTop { get; set; }

        [JsonProperty("background_color_bot"), JsonConverter(typeof(UnityColor32Converter))]
        public Color32 BackgroundColorBottom { get; set; }

        [JsonProperty("lid")]         public string Type;
        [JsonProperty("height")]      public float  MaxHeight{ get; set; }
        [JsonProperty("zoom_min")]    public float  MinZoom;
        [JsonProperty("zoom_max")]    public float  MaxZoom;
        [JsonProperty("zoom_def")]    public float  DefaultZoom;

        [JsonProperty("sound_music")]   public string Music;
        [JsonProperty("sound_ambient")] public string AmbientSound;

        [JsonProperty("icon_name")]     public string IconName;
        [JsonProperty("location_name")] public string Name;

        [JsonProperty("sorting")]           public int    Sorting;
        [JsonProperty("title_available")]   public string TitleAvailable;
        [JsonProperty("title_unavailable")] public string TitleUnavailable;
        [JsonProperty("title_here")]        public string TitleHere;
        [JsonProperty("title_soon")]        public string TitleSoon;

        [JsonProperty("lockers"), JsonConverter(typeof(PolymorphicListConverter<ALocationLocker>))]
        public List<ALocationLocker> Lockers { get; set; }


        /// <summary>
        /// Runs after Newtonsoft fills the object, so a missing or null lockers entry becomes an
        /// empty list and later reads of Lockers need no null check.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            if (Lockers == null)
            {
                Lockers = new List<ALocationLocker>();
            }
        }

        /// <summary>
        /// All returns true on an empty list, so a location with no lockers is available. This
        /// relies on Lockers having been set, as OnDeserialized does for deserialized instances.
        /// </summary>
        public bool Avaliable
        {
            get { return Lockers.All(it => it.IsAvaliable); }
        }
    }
}
