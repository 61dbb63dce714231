/*
 * Base for Json.NET converters that read a class hierarchy rooted at T, choosing the concrete
 * class from the JSON object's "type" field, which holds the class's short name. Derived
 * converters call GetObject from their own reading code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Utils.Serialization
{
    public abstract class APolymorphicConverter<T> : JsonConverter
    {
        private static readonly Dictionary<string, Type> TypeMaping = new Dictionary<string, Type>();
        private const string TypeNameField = "type";

        /// <summary>
        /// Runs once per closed T and maps the Name of each class deriving from T in T's own
        /// assembly. Two such classes sharing a short name make Add throw and fail type
        /// initialization; interfaces yield no entries, since IsSubclassOf follows only class
        /// inheritance.
        /// </summary>
        static APolymorphicConverter()
        {
            var types = Assembly
                .GetAssembly(typeof(T))
                .GetTypes()
                .Where(t => t.IsSubclassOf(typeof(T)));

            foreach (var t in types)
            {
                TypeMaping.Add(t.Name, t);
            }
        }

        protected APolymorphicConverter() : base()
        {
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        private static bool TryGetType(string typeName, out Type type) => TypeMaping.TryGetValue(typeName, out type);

        protected T GetObject(JsonReader reader)
        {
            var obj = JObject.Load(reader);

            var token = obj[TypeNameField];

            // {"type": "Circle"} deserializes as a mapped Circle subclass; otherwise the object is
            // read as T itself, which throws for an abstract T.
            if (token != null && token is JValue value && TryGetType(value.Value as string, out var type))
            {
                return (T) obj.ToObject(type);
            }

            if (typeof(T).IsAbstract)
            {
                throw new ArgumentOutOfRangeException($"Failed to deserealize type {token}. base class is abstract.");
            }

            return (T) obj.ToObject(typeof(T));
        }
    }
}
