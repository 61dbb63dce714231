/*
 * Read-only Json.NET converter that turns a numeric code, given as a JSON number or numeric
 * string, into a ClothesBelonging value; writing throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Skinning.Clothes;

namespace Npc
{
    public class ClothesBelongingConverter : JsonConverter
    {
        /// <summary>
        /// 0 is Male, 1 is Female and 2 is Unisex; the first two run opposite to the body-part
        /// converter.
        /// </summary>
        private static readonly Dictionary<int, ClothesBelonging> _maping = new Dictionary<int, ClothesBelonging>()
        {
            {0, ClothesBelonging.Male},
            {1, ClothesBelonging.Female},
            {2, ClothesBelonging.Unisex}
        };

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

            // A token of 2 or "2" returns Unisex; non-numeric text throws FormatException and an
            // unmapped code such as 3 throws KeyNotFoundException.
            var str = reader.Value.ToString();

            int index = Int32.Parse(str);
            return _maping[index];
        }

        public override bool CanConvert(Type objectType)
        {
            // Claims every type, so it belongs only on members known to hold this enum.
            return true;
        }
    }
}
