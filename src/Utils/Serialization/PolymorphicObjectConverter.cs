using System;
using Newtonsoft.Json;

namespace Utils.Serialization
{
    /// <summary>
    /// One object whose class, a subclass of T, is named by its "type" field.
    /// </summary>
    public class PolymorphicObjectConverter<T> : APolymorphicConverter<T>
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? (object) null : GetObject(reader);
        }
    }
}
