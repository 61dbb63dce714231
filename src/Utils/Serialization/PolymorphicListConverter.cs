/*
 * Reads a JSON array into a List<T>, handing each element to the base converter's GetObject, which
 * picks the concrete type. Writing is not supported and throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Utils.Serialization
{
    /// <summary>
    /// A list of objects, each of the subclass of T that its own "type" field names.
    /// </summary>
    public class PolymorphicListConverter<T> : APolymorphicConverter<T>
    {
        public override bool CanConvert(Type objectType)
        {
            // True for List<T> and for types derived from it.
            return typeof(List<T>).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null gives a null list, not an empty one.
                return null;
            }

            var list = new List<T>();
            // Each element gets its own reader, so GetObject sees one element at a time; an empty
            // array gives an empty list.
            foreach (var item in JArray.Load(reader))
            {
                list.Add(GetObject(item.CreateReader()));
            }

            return list;
        }
    }
}
