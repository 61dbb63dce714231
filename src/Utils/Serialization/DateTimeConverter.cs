/*
 * Converts DateTime and DateTime? to and from JSON numbers of unix seconds, through the ToUnixTime
 * and ToDateTime extensions.
 */
using System;
using Newtonsoft.Json;

namespace Utils.Serialization
{
    /// <summary>
    /// A unix timestamp in seconds to a local DateTime, and back; null stays null.
    /// </summary>
    public class DateTimeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DateTime) value).ToUnixTime());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A plain DateTime cannot hold null, so a JSON null gives DateTime.MinValue for
                // it; only DateTime? receives null.
                return objectType == typeof(DateTime) ? DateTime.MinValue : (object) null;
            }

            return Convert.ToDouble(reader.Value).ToDateTime();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }
    }
}
