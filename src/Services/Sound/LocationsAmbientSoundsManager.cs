/*
 * Keeps the "Ambient" sound layer matched to the current view. After a location loads, the layer
 * plays that location's ambient sound. Opening the meta map switches it to "meta_map". Closing the
 * meta map either stops the layer while a location is still loading or restores the current
 * location's ambient sound.
 */
using UnityEngine;
using Utils;
using Zenject;
using Services;
using Ui;
using Ui.MetaMap;

namespace Services.Sound
{
    public class LocationsAmbientSoundsManager
    {
        private readonly ISoundManager _soundManager;
        private readonly Location.LocationService _locationService;
        private const string MusicLayer = "Ambient";

        [Inject]
        public LocationsAmbientSoundsManager(ISoundManager soundManager, Location.LocationService locationService, MetaMapOpenedSignal metaMapOpenedSignal, MetaMapClosedSignal metaMapClosedSignal)
        {
            _soundManager = soundManager;
            _locationService = locationService;
            _locationService.LocationLoaded += OnLocationLoaded;
            metaMapOpenedSignal += OnMetaMapOpened;
            metaMapClosedSignal += OnMetamapClosed;
        }

        private void OnMetamapClosed()
        {
            // While a load is in progress the layer is silenced, and the LocationLoaded handler
            // starts the new ambient sound once loading finishes.
            if (_locationService.IsLoading)
            {
                _soundManager.Stop(MusicLayer);
            }
            else
            {
                // Reusing the load handler restores the current location's ambient sound, or stops
                // the layer if the location has none.
                OnLocationLoaded();
            }
        }

        private void OnMetaMapOpened()
        {
            _soundManager.Play(SoundType.Ambient, "meta_map", MusicLayer, false);
        }

        private void OnLocationLoaded()
        {
            var metaData = _locationService.CurrentLocationMetaData;
            // With no ambient sound, the layer is stopped rather than left alone, so sound from a
            // previous location or the meta map does not carry over.
            if (metaData.AmbientSound != null)
            {
                _soundManager.Play(SoundType.Ambient, metaData.AmbientSound, MusicLayer, true);
                return;
            }
            _soundManager.Stop(MusicLayer);
            Debug.LogWarningFormat("NULL sound for location {0}", metaData.Name);
        }
    }
}
