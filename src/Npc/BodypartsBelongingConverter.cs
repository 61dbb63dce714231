/*
 * Read-only Json.NET converter that turns a numeric code, given as a JSON number or numeric
 * string, into a BodyPartBelonging value; writing throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Skinning.BodyParts;

namespace Npc
{
    public class BodypartsBelongingConverter : JsonConverter
    {
        /// <summary>
        /// 0 is Female and 1 is Male, the reverse of the clothes converter's order for these two
        /// codes.
        /// </summary>
        private static readonly Dictionary<int, BodyPartBelonging> _maping = new Dictionary<int, BodyPartBelonging>()
        {
            {0, BodyPartBelonging.Female},
            {1, BodyPartBelonging.Male}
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

            // A token of 1 or "1" becomes "1", parses to 1 and returns Male; non-numeric text
            // throws FormatException and an unmapped code throws KeyNotFoundException.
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
