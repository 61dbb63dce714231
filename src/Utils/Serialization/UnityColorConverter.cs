/*
 * Reads a Color by delegating to its own UnityColor32Converter and widening the Color32 that
 * converter returns. Writing is not supported and throws.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Utils.Serialization
{
    /// <summary>
    /// The Color counterpart of UnityColor32Converter: the same RRGGBB or RRGGBBAA hex string.
    /// </summary>
    public class UnityColorConverter : JsonConverter
    {
        private readonly UnityColor32Converter _color32Converter = new UnityColor32Converter();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var color = _color32Converter.ReadJson(reader, typeof(Color32), existingValue, serializer);
            // A null from the Color32 reader stays null. Otherwise each byte channel becomes a
            // float over 255, e.g. 255 gives 1 and 128 about 0.502.
            return color == null ? (object) null : (Color) (Color32) color;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Color);
        }
    }
}
