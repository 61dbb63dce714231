/*
 * Makes the configured location type the location service's default while the effect is active.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Services.Location;
using Utils.Attributes;
using Zenject;

namespace Services.Tutorial
{
    [Tag("Location")]
    [Tag("Stay")]
    [UsedImplicitly]
    public class StayAtLocationEffect : AEffect
    {
        /// <summary>
        /// Location type written to DefaultLocation.
        /// </summary>
        [JsonProperty("location_type")] private string _locationType;

        [Inject] private LocationService _locationService;
        

        protected override void OnEffect()
        {
            _locationService.DefaultLocation = _locationType;
        }

        protected override void OnDestroy()
        {
            // Resets to the home location's type, not to the value that OnEffect replaced.
            _locationService.DefaultLocation =
                _locationService.GetLocationMetaData(_locationService.LocationsList.Home).Type;
        }
    }
}
