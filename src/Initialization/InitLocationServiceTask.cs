/*
 * Reads location metadata from a JSON text resource, deserializes it into LocationMetaData
 * entries, and initializes the location service with them. All of this runs synchronously inside
 * OnStart. A missing resource or a deserialization error is logged and thrown, not reported
 * through the task's failure path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Services.Location;
using Services.Location.Lockers;
using Utils.Task;
using Zenject;
using UnityEngine;

namespace Initialization
{
    public class InitLocationServiceTask : InitializeTask
    {
        [Inject] private LocationService _locationService;
        [Inject] private DiContainer _diContainer;

        private const string ConfigPath = "Configs/locationsParameters.json";

        /// <summary>
        /// When this is true, locker injection is skipped, and the flag is also passed on to
        /// LocationService.Init.
        /// </summary>
        public bool _editMode;

        protected override void OnStart()
        {
            List<LocationMetaData> locationMetaData;

            var locationMetaDataJson = Resources.Load<TextAsset>(ConfigPath);

            if (locationMetaDataJson == null)
            {
                Debug.LogError("Failed to load locations metadata");
                throw new FileLoadException("Missing locations metadata file.");
            }

            try
            {
                locationMetaData = JsonConvert.DeserializeObject<List<LocationMetaData>>(locationMetaDataJson.text);

                // Lockers come from JSON rather than the container, so their dependencies are
                // injected here by hand; the editor has no character for them to read, and no
                // location is locked there.
                if (!_editMode) locationMetaData.ForEach(i => i.Lockers.ForEach(j => _diContainer.Inject(j)));
            }
            catch (Exception exception)
            {
                Debug.LogError($"Failed to deserialize locations metadata {exception}");
                // A bare throw keeps the original stack trace, so the exception reaches the caller
                // of OnStart unchanged.
                throw;
            }

            _locationService.Init(locationMetaData, _editMode);

            InvokeCompleted();
        }

        public void Cancel()
        {
            // This only records ErrorInfo; it raises no event and does not stop a load already
            // running.
            ErrorInfo = new InitializeErrorInfo("InitLocationServiceTask is Canceled");
        }
    }
}
