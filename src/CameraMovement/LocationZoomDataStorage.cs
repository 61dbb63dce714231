/*
 * Persists one float zoom per location name in PlayerPrefs, under a key made of a fixed prefix
 * plus the name.
 */
using UnityEngine;

namespace CameraMovement
{
#pragma warning disable CS0436
    public class LocationZoomDataStorage
    {
        private const string KeyPrefix = "LOCATION_ZOOM_";

        private string GetKeyForLocation( string locationName )
        {
            // For example, "forest" becomes "LOCATION_ZOOM_forest".
            return KeyPrefix + locationName;
        }
        
        public bool TryGetZoomForLocation( string locationName, out float value )
        {
            string key = GetKeyForLocation( locationName );
            // A missing key returns false with value 0, which leaves the choice of a default to
            // the caller.
            if (!PlayerPrefs.HasKey( key ))
            {
                value = 0f;
                return false;
            }
            value = PlayerPrefs.GetFloat( key );
            return true;
        }

        public void SetZoomForLocation( string locationName, float value )
        {
            // Overwrites any earlier value stored under the same key.
            PlayerPrefs.SetFloat( GetKeyForLocation( locationName ), value );
        }
    }
#pragma warning restore CS0436
}
