/*
 * Loads a JSON text asset from Resources under LocalLoaders, named after the runtime type's class
 * name. It deserializes the asset to T and raises Data synchronously.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace DataGetters
{
    public abstract class ALocalDataGetter<T> : IDataGetter<T>
    {
        public event Action<T> Data = a => {};

        protected void GetData()
        {
            // GetType() returns the concrete subclass, so each getter reads its own file, such as
            // LocalLoaders/LocalFirstRoundDataGetter.
            var loadFile = Resources.Load<TextAsset>($"LocalLoaders/{GetType().Name}");

            if (loadFile == null)
            {
                // If the file is missing, the error is logged and Data is never raised, so
                // subscribers get no callback.
                Debug.LogErrorFormat("Missing file {0}",  GetType().Name);
                return;
            }
            
            var jsonString = loadFile.text;

            var result = JsonConvert.DeserializeObject<T>(jsonString);
            Data(result);
        }
    }
}
