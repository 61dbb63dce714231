/*
 * On each location load, this starts the location's music on the "BackgroundMusic" layer unless
 * that same track is already playing there. A location without music gets a warning and leaves the
 * current track untouched.
 */
using UnityEngine;
using Utils;
using Zenject;

namespace Services.Sound
{
    public class MusicManager
    {
        private readonly ISoundManager _soundManager;
        private readonly Location.LocationService _locationService;

        [Inject]
        public MusicManager(ISoundManager soundManager, Location.LocationService locationService)
        {
            _soundManager = soundManager;
            _locationService = locationService;
            _locationService.LocationLoaded += OnLocationLoaded;
        }
        
        private void OnLocationLoaded()
        {
            var metaData = _locationService.CurrentLocationMetaData;

            // Null means nothing is playing on the layer; otherwise this holds the current sound's
            // id.
            var playingInfo = _soundManager.IsPlaying("BackgroundMusic");
            if (playingInfo == null && metaData.Music != null)
            {
                PlayMusicForLocation(metaData);
                return;
            }

            // This also covers the case where something is playing, so existing music continues
            // across a location that has none.
            if (metaData.Music == null)
            {
                Debug.LogWarningFormat("NULL music for location {0}", metaData.Name);
                return;
            }
            
            // Music "town" already playing and a new location also wanting "town" keeps it running
            // without a restart, while "forest" would switch tracks.
            if (playingInfo != null && metaData.Music != playingInfo.SoundId)
            {
                PlayMusicForLocation(metaData);
            }

        }

        private void PlayMusicForLocation(Location.LocationMetaData locationMetaData)
        {
            _soundManager.Play(SoundType.Music, locationMetaData.Music, "BackgroundMusic", true);
        }
    }
}
