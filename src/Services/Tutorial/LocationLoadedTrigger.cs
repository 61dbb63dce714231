/*
 * A tutorial condition that turns true when the location service raises LocationLoaded. It starts
 * with the ObservedValue's default value.
 */
using Services.Location;
using Utils;
using Zenject;

namespace Services.Tutorial
{
	public class LocationLoadedTrigger : ATutorialCondition
	{
		[Inject] private LocationService _locationService;

		public override void Dispose()
		{
			_locationService.LocationLoaded -= LocationServiceOnLocationLoaded;
		}

		private void LocationServiceOnLocationLoaded()
		{
			Available.Value = true;
		}

		public override void Initialize()
		{
			Available = new ObservedValue<bool>();
			_locationService.LocationLoaded += LocationServiceOnLocationLoaded;
		}
	}
}
