/*
 * Converts TimeSpan and TimeSpan? to and from a JSON number of seconds.
 */
using System;
using Newtonsoft.Json;

namespace Utils.Serialization
{
    /// <summary>
    /// A duration in seconds to a TimeSpan, and back; null stays null.
    /// </summary>
    public class TimeSpanConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Fractional seconds are kept, e.g. 90.5 seconds writes 90.5.
            writer.WriteValue(((TimeSpan) value).TotalSeconds);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A plain TimeSpan cannot hold null, so a JSON null gives TimeSpan.Zero for it;
                // only TimeSpan? receives null.
                return objectType == typeof(TimeSpan) ? TimeSpan.Zero : (object) null;
            }

            // E.g. 90 reads as one minute thirty seconds.
            return TimeSpan.FromSeconds(Convert.ToDouble(reader.Value));
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);
        }
    }
}
