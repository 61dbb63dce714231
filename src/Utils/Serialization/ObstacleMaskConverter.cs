/*
 * Reads an obstacle name from JSON and returns the public static ObstacleMask field with the same
 * name, found by reflection. Writing is not supported and throws.
 */
using System;
using System.Linq;
using System.Reflection;
using Map.Obstacles;
using Newtonsoft.Json;

namespace Utils.Serialization
{
    /// <summary>
    /// An obstacle kind by name ("none", "floor", "cover", "map_object", "wall", "wall_object") to
    /// the ObstacleMask of that name.
    /// </summary>
    public class ObstacleMaskConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null maps to ObstacleMask.None, never to null.
                return ObstacleMask.None;
            }

            // Underscores are dropped and case is ignored, so "map_object" and "MAP_OBJECT" both
            // match a field named MapObject.
            var name = reader.Value.ToString().Replace("_", "");
            var field = typeof(ObstacleMask)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(ObstacleMask) && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

            // An unknown name fails the whole read instead of falling back to a default mask.
            if (field == null)
            {
                throw new JsonSerializationException($"Unknown obstacle type '{reader.Value}'");
            }

            return field.GetValue(null);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObstacleMask);
        }
    }
}
