/*
 * Plays the dance music as a chain of tracks. Init splits each pair into a main track and a tail,
 * queues them all for loading and returns the futures. On StartSignal, once loading is done, the
 * first main track plays on the BackgroundMusic layer. Each time a dance clip ends on that layer,
 * the next main track plays together with the tail of the track that just finished on
 * BackgroundTail. When no tracks remain, the handler unsubscribes.
 */
using System.Collections.Generic;
using System.Linq;
using DanceBattle.Signals;
using Services.Sound;
using UnityEngine;
using Utils;
using Zenject;

namespace DanceBattle.MusicPlayer
{
    public class DanceBattleMusicPlayer
    {
        private IEnumerator<string> _audioEnumerator;
        private IEnumerator<string> _tailEnumerator;

        private List<string> _tracks;
        private List<string> _tails;
        private ISoundManager _soundManager;
        private StartSignal _startSignal;

        private AudioClipLoader _audioClipLoader;

        public DanceBattleMusicPlayer() { }

        [Inject]
        private void PostInject(ISoundManager soundManager, ISoundLoader soundLoader, StartSignal startSignal)
        {
            _soundManager = soundManager;
            _startSignal = startSignal;
            _audioClipLoader = new AudioClipLoader(soundLoader, SoundType.DanceMusic);
            _startSignal.Listen(TryToStart);
        }

        public List<IFuture<AudioClip>> Init(List<List<string>> tracks)
        {
            // Each inner list needs at least two entries: index 0 is the main track and index 1
            // its tail. Extra entries are ignored, and a shorter list makes track[1] throw.
            _tracks = tracks.Select(track => track[0]).ToList();
            _tails = tracks.Select(track => track[1]).ToList();

            return _audioClipLoader.CreateMusicList(_tracks.Concat(_tails).ToList());
        }

        private void TryToStart()
        {
            // A StartSignal that arrives before loading is ready plays nothing; only a later
            // StartSignal can start the music.
            if (!_audioClipLoader.IsReady)
            {
                Debug.Log("Can't start yet");
                return;
            }

            _audioEnumerator = _tracks.GetEnumerator();
            _tailEnumerator = _tails.GetEnumerator();

            if (_audioEnumerator.MoveNext())
            {
                _soundManager.AudioClipEnded += SoundManagerOnAudioClipEnded;
                _soundManager.Play(SoundType.DanceMusic, _audioEnumerator.Current, "BackgroundMusic", false, ".ogg");
            }
        }

        private void SoundManagerOnAudioClipEnded(string soundLayerEnum, SoundInfo soundInfo)
        {
            if (soundLayerEnum != "BackgroundMusic" || soundInfo.SoundType != SoundType.DanceMusic)
                return;

            // On the first clip end, the tail enumerator moves to tail 0 while the audio
            // enumerator moves to track 1, so tail 0 plays alongside track 1.
            _tailEnumerator.MoveNext();

            if (_audioEnumerator.MoveNext())
            {
                _soundManager.Play(SoundType.DanceMusic, _audioEnumerator.Current, "BackgroundMusic", false, ".ogg");

                if (_tailEnumerator.Current != null) 
                {
                    _soundManager.Play(SoundType.DanceMusic, _tailEnumerator.Current, "BackgroundTail", false, ".ogg");
                }
            }
            else
            {
                _soundManager.AudioClipEnded -= SoundManagerOnAudioClipEnded;
            }
        }
    }
}
