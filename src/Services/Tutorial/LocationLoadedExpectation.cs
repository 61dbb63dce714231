/*
 * Completes when a location finishes loading and the current location's type matches
 * location_type. Loads of other types are skipped, and listening goes on until Destroy.
 */
using Newtonsoft.Json;
using Services.Location;
using Utils.Attributes;
using Zenject;

namespace Services.Tutorial
{
    [Tag("Location")]
    [Tag("Loaded")]
    public class LocationLoadedExpectation : AExpectation
    {
        
        [Inject] private LocationService _locationService;
        /// <summary>
        /// Compared by exact string equality with the type of the current location specifier.
        /// </summary>
        [JsonProperty("location_type")] public string LocationType;

        public override void Init()
        {
            _locationService.LocationLoaded += LocationServiceOnLocationLoaded;
        }

        private void LocationServiceOnLocationLoaded()
        {
            if (_locationService.CurrentLocationSpecifier.Type != LocationType)
            {
                return;
            }
            
            Complete();
        }

        public override void Destroy()
        {
            _locationService.LocationLoaded -= LocationServiceOnLocationLoaded;
        }
    }
}
