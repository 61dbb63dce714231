/*
 * Initialization step that loads the first location through the location service and completes or
 * fails when the service reports the outcome. A default location, if set, is switched to;
 * otherwise the location built by the constructor's factory is shown.
 */
using System;
using Services.Location;
using UnityEngine;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitializeFirstLocationTask : InitializeTask
    {
        /// <summary>
        /// Invoked only when no default location exists, so the specifier is built at start time
        /// rather than at construction.
        /// </summary>
        readonly Func<LocationSpecifier> _firstLocationSpecifier;

        [Inject] LocationService _locationService;

        public InitializeFirstLocationTask(Func<LocationSpecifier> firstLocationSpecifier)
        {
            _firstLocationSpecifier = firstLocationSpecifier;
        }

        protected override void OnStart()
        {
            Debug.Log("InitializeHomeLocationTask started");
            // Handlers are attached before the load call, and each handler removes both so the
            // task reacts to one outcome only.
            _locationService.LocationLoaded += OnLocationLoaded;
            _locationService.LocationFailedToLoad += OnLocationFailedToLoad;

            // The splash is turned off just for the load call and turned back on right after it
            // returns.
            _locationService.IsShowSplash = false;
            if (_locationService.DefaultLocation != null)
            {
                _locationService.SwitchLocation(_locationService.DefaultLocation);
            }
            else
            {
                _locationService.ShowLocation(_firstLocationSpecifier.Invoke());
            }
            _locationService.IsShowSplash = true;
        }
        
        void OnLocationLoaded()
        {
            _locationService.LocationLoaded -= OnLocationLoaded;
            _locationService.LocationFailedToLoad -= OnLocationFailedToLoad;
            InvokeCompleted();
        }

        void OnLocationFailedToLoad()
        {
            _locationService.LocationLoaded -= OnLocationLoaded;
            _locationService.LocationFailedToLoad -= OnLocationFailedToLoad;
            ErrorInfo = new InitializeErrorInfo("InitializeHomeLocationTask failed");
            Debug.LogError("InitializeHomeLocationTask failed");
            InvokeFailed();
        }
    }
}
