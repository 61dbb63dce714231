/*
 * Persists an option's value in PlayerPrefs as JSON, under a key equal to the concrete subclass's
 * full type name. Each subclass therefore gets its own entry, and all instances of one subclass
 * share that entry.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace Services.UserOptionsService
{
    [UsedImplicitly]
    public abstract class ALocalOption<T> : AOption<T>
    {
        private readonly string _typeName;

        protected ALocalOption()
        {
            _typeName = GetType().ToString();
        }

        protected override bool TryLoad(out T value)
        {
            if (!PlayerPrefs.HasKey(_typeName))
            {
                value = default;
                return false;
            }

            var serialized = PlayerPrefs.GetString(_typeName);
            // The value is wrapped in SerializedData, so any T, primitive or collection, is stored
            // as a JSON object with a single Value field.
            var serializedData = JsonConvert.DeserializeObject<SerializedData>(serialized);

            value = serializedData.Value;
            return true;
        }

        protected override void Save(T value)
        {
            var serializedData = new SerializedData {Value = value};
            var serialized = JsonConvert.SerializeObject(serializedData);
            PlayerPrefs.SetString(_typeName, serialized);
            PlayerPrefs.Save();
        }

        private class SerializedData
        {
            [UsedImplicitly]
            public T Value;
        }
    }
}
