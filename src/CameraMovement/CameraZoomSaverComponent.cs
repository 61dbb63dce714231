/*
 * Remembers the camera zoom for each location type. When a location change is requested, it stores
 * the current zoom under the type of the current location. When a location has loaded, it restores
 * the stored zoom for the new type or falls back to that location's default zoom from its
 * metadata. OnDestroy removes both event handlers.
 */
using Isometric;
using Services.Location;
using Services.UserOptionsService;
using UnityEngine;
using Zenject;

namespace CameraMovement
{
#pragma warning disable CS0436
    [RequireComponent(typeof(IsometricCameraComponent))]
    internal class CameraZoomSaverComponent : MonoBehaviour
    {
        private IsometricCameraComponent _isometricCameraComponent;
        private LocationService _locationService;
        private LocationZoomDataStorage _locationZoomDataStorage;

        [Inject]
        public void OnPostInject(LocationService locationService, IUserOptionsService userOptionsService, LocationZoomDataStorage locationZoomDataStorage)
        {
            _isometricCameraComponent = GetComponent<IsometricCameraComponent>();
            _locationZoomDataStorage = locationZoomDataStorage;
            _locationService = locationService;
            _locationService.RequestedLocationChange += LocationServiceOnRequestedLocationChange;
            _locationService.LocationLoaded += LocationServiceOnLocationLoaded;
        }

        private void LocationServiceOnLocationLoaded()
        {
            // A stored value takes precedence. Because the key is the location's Type, locations
            // of the same type share one zoom.
            if (!_locationZoomDataStorage.TryGetZoomForLocation(_locationService.CurrentLocationSpecifier.Type, out float zoom))
            {
                _isometricCameraComponent.Zoom = _locationService.CurrentLocationMetaData.DefaultZoom;
            }
            else
            {
                _isometricCameraComponent.Zoom = zoom;
            }
        }

        private void LocationServiceOnRequestedLocationChange(LocationSpecifier locationSpecifier)
        {
            // Reads the current specifier rather than the event argument, so the zoom is stored
            // for the location being left; when no location is current yet, nothing is saved.
            var locationSpecifier1 = _locationService.CurrentLocationSpecifier;
            if (locationSpecifier1 != null)
            {
                _locationZoomDataStorage.SetZoomForLocation(locationSpecifier1.Type, _isometricCameraComponent.Zoom);
            }
        }
        
        private void OnDestroy()
        {
            // Unsubscribes so the service no longer calls into a destroyed component.
            _locationService.RequestedLocationChange -= LocationServiceOnRequestedLocationChange;
            _locationService.LocationLoaded -= LocationServiceOnLocationLoaded;
        }
    }
#pragma warning restore CS0436
}
