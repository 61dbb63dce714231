/*
 * Read-only Json.NET converter that turns a hex string into a Color32; writing throws.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Utils.Serialization
{
    public class UnityColor32Converter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var value = reader.Value;
            return HexToColor(value.ToString());
        }

        public override bool CanConvert(Type objectType)
        {
            // Claims only Color32, so it can sit in a serializer's general converter list without
            // affecting other types.
            return objectType == typeof(Color32);
        }

        /// <summary>
        /// Expects RRGGBB or RRGGBBAA with no leading '#': "FF8000" gives r 255, g 128, b 0 and
        /// alpha 255. Strings under six characters yield magenta, any length but 8 leaves alpha at
        /// 255 and ignores characters past the sixth, and a non-hex pair throws FormatException.
        /// </summary>
        private static Color32 HexToColor(string hex)
        {
            if (hex.Length < 6)
            {
                return Color.magenta;
            }

            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            byte a = 255;
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return new Color32(r, g, b, a);
        }
    }
}
