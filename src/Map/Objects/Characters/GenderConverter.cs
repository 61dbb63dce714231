/*
 * Reads and writes CharacterGender as a bare JSON integer, and rejects numbers that the enum does
 * not define.
 */
using System;
using Newtonsoft.Json;

namespace Map.Objects.Characters
{
    /// <summary>
    /// The server's "sex" number to CharacterGender: 0 is female, 1 is male, as the enum numbers them.
    /// </summary>
    public class GenderConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((int) (CharacterGender) value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Convert accepts the integer the reader gives, which is a long, and also a numeric
            // string. The cast accepts any integer, so the check below rejects the ones the enum
            // lacks.
            var gender = (CharacterGender) Convert.ToInt32(reader.Value);
            if (!Enum.IsDefined(typeof(CharacterGender), gender))
            {
                throw new JsonSerializationException($"Unknown sex '{reader.Value}'");
            }

            return gender;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches only the exact enum type; a nullable CharacterGender does not match.
            return objectType == typeof(CharacterGender);
        }
    }
}
