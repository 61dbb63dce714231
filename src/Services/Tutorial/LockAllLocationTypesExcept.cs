/*
 * A tutorial effect that adds one shared locker to every location whose type is not in
 * "avaliable_types", and removes it from the same locations on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Services.Location;
using Services.Location.Lockers;
using Utils.Serialization;
using Zenject;

namespace Services.Tutorial
{
	public class LockAllLocationTypesExcept : AEffect
	{
		[JsonProperty("location_locker")]
		[JsonConverter(typeof(PolymorphicObjectConverter<TutorialLocationLocker>))]
		private TutorialLocationLocker _locationLocker;
		
		[JsonProperty("avaliable_types")]
		private List<string> _avaliableTypes;
		
		[Inject] private LocationService _locationService;

		/// <summary>
		/// Locations whose Type is in the allowed list are skipped, so the action runs only on the
		/// rest. OnEffect and OnDestroy use the same filter, so only the locations that got the
		/// locker have it removed.
		/// </summary>
		private void EnumerateLocations(Action<LocationMetaData> action)
		{
			foreach (LocationMetaData t in _locationService.LocationsMetaData)
			{
				if (_avaliableTypes.Contains(t.Type))
				{
					continue;
				}

				action(t);
			}
		}

		protected override void OnEffect()
		{
			EnumerateLocations(it => it.Lockers.Add(_locationLocker));
		}

		protected override void OnDestroy()
		{
			EnumerateLocations(it => it.Lockers.Remove(_locationLocker));
		}
	}
}
