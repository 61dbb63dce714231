/*
 * Listens for the end of each dance music clip on the background music layer and counts these ends
 * since the round's start. After the n-th clip ends, the expected time is the sum of the first n
 * timing entries. When the time service has drifted past the tolerance, it is corrected to that
 * sum. Initialize and Dispose add and remove the two subscriptions as a pair.
 */
using System;
using System.Linq;
using DanceBattle.DataRefreshers;
using DanceBattle.Signals;
using Services.Sound;
using Zenject;

namespace DanceBattle.TimeService
{
    /// <summary>
    /// Keeps the round's clock on the music: each dance sample's music ends exactly when the
    /// track's timing says that sample ends, so the clock is set to that time when it does.
    /// </summary>
    public class TimeCorrector : IInitializable, IDisposable
    {
        /// <summary>
        /// Drift allowed before a correction, in the units of Timing and CurrentTime.
        /// </summary>
        private const int Tolerance = 20;

        private readonly TimeService _timeService;
        private readonly ISoundManager _soundManager;
        private readonly SceneDataProvider _sceneDataProvider;
        private readonly StartSignal _startSignal;
        private int _samplesEnded;

        public TimeCorrector(TimeService timeService, ISoundManager soundManager, SceneDataProvider sceneDataProvider, StartSignal startSignal)
        {
            _timeService = timeService;
            _soundManager = soundManager;
            _sceneDataProvider = sceneDataProvider;
            _startSignal = startSignal;
        }

        public void Initialize()
        {
            _startSignal.Listen(OnStart);
            _soundManager.AudioClipEnded += OnAudioClipEnded;
        }

        public void Dispose()
        {
            _startSignal.Unlisten(OnStart);
            _soundManager.AudioClipEnded -= OnAudioClipEnded;
        }

        private void OnStart()
        {
            // Resets the count so that a new round sums its timing from the first entry again.
            _samplesEnded = 0;
        }

        private void OnAudioClipEnded(string soundLayer, SoundInfo soundInfo)
        {
            // Clips on other layers and sounds of other types do not mark the end of a sample.
            if (soundLayer != "BackgroundMusic" || soundInfo.SoundType != SoundType.DanceMusic)
            {
                return;
            }

            _samplesEnded++;
            var timing = _sceneDataProvider.PlayerCharacterContainerDataProvider.TrackData.Timing;
            // Example: timing 4000, 3000, 5000 and the second clip has ended, so expected is 7000.
            // A current time of 7030 is 30 off, over 20, so the clock is set to 7000; 7015 is left
            // alone. Past the last entry Take yields every entry, so expected stays the total.
            var expected = timing.Take(_samplesEnded).Sum();
            if (Math.Abs(_timeService.CurrentTime - expected) > Tolerance)
            {
                _timeService.Correct(expected);
            }
        }
    }
}
