/*
 * Plays audio clips on named layers, where each layer owns one AudioSource on a child of a shared
 * "AudioSources" root object. A play request first records the sound's identity for the layer. It
 * then asks LoadClipFuture for a future and either starts the clip at once or queues the layer and
 * loop flag until that future completes or is cancelled. Preloaded sound types are read from the
 * inherited Resources table, while dynamic ones are fetched through ResourcesService. When a clip
 * starts, a coroutine on the injected DefaultMonoBehaviour raises AudioClipEnded after the clip's
 * length, and Stop raises the same event directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Services;
using UnityEngine;
using Utils;

namespace Services.Sound
{
    /// <summary>
    /// Resources and Load come from the base class and Directory overrides a base member; the three
    /// interfaces split playback, volume control and clip loading.
    /// </summary>
    public class SoundManager : AResourceManagere<SoundType, AudioClip>, ISoundManager, ISoundManagerVolumeController, ISoundLoader
    {
        /// <summary>
        /// LoadClipFuture uses this to choose between a lookup in the inherited Resources table and
        /// a load through ResourcesService.
        /// </summary>
        private enum SoundLoadType
        {
            Preloaded,
            Dynamic
        }

        /// <summary>
        /// Raised with the layer and the SoundInfo stored for it, both by the end-of-clip coroutine
        /// and by Stop; it starts with a no-op handler.
        /// </summary>
        public event Action<string, SoundInfo> AudioClipEnded = new Action<string, SoundInfo>((a, b) => { });

        /// <summary>
        /// Holds the layer and loop flag of each pending load, in request order for each clip.
        /// </summary>
        private readonly Dictionary<IFuture<AudioClip>, Queue<KeyValuePair<string, bool>>> _pendingLoads = new Dictionary<IFuture<AudioClip>, Queue<KeyValuePair<string, bool>>>();
        /// <summary>
        /// Every SoundType passed to Play or LoadClipFuture needs an entry here, otherwise the
        /// dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<SoundType, SoundLoadType> _soundLoadTypes = new Dictionary<SoundType, SoundLoadType>
        {
            { SoundType.Music, SoundLoadType.Dynamic },
            { SoundType.Ambient, SoundLoadType.Dynamic },
            { SoundType.Interactions, SoundLoadType.Preloaded },
            { SoundType.Ui, SoundLoadType.Preloaded },
            { SoundType.DanceMusic, SoundLoadType.Dynamic },
            { SoundType.DanceSounds, SoundLoadType.Dynamic },
        };

        private readonly Services.Resource.ResourcesService _resourcesService;
        private readonly DefaultMonoBehaviour _defaultMonoBehaviour;
        /// <summary>
        /// Maps each layer name to the AudioSource on its own child GameObject; Play, Stop,
        /// SetVolume and IsPlaying throw KeyNotFoundException for a name missing here.
        /// </summary>
        private readonly Dictionary<string, AudioSource> _audioSources = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Default layers created by the constructor; AddLayer and RemoveLayer edit this list
        /// together with _audioSources.
        /// </summary>
        private readonly List<string> _soundLayers = new List<string>
        {
            "BackgroundMusic",
            "CharactersSounds",
            "Ambient",
            "Ui",
            "BackgroundTail",
        };

        private readonly GameObject _audioSourcesRoot;

        public SoundManager(Services.Resource.ResourcesService resourcesService, DefaultMonoBehaviour defaultMonoBehaviour)
        {
            _resourcesService = resourcesService;
            _defaultMonoBehaviour = defaultMonoBehaviour;

            // Parent of every layer object, so all audio sources sit under one node in the scene
            // hierarchy.
            _audioSourcesRoot = new GameObject
            {
                transform =
                {
                    name = "AudioSources",
                }
            };

            foreach (var soundLayer in _soundLayers)
            {
                AddAudioSourceByLayer(soundLayer);
            }

            // Keeps every layer except the two music ones, which with the defaults gives
            // CharactersSounds, Ambient and Ui; layers added later through AddLayer are not
            // included.
            var nonMusicLayers = new List<string>();
            foreach (var layer in _soundLayers)
            {
                if (layer != "BackgroundMusic" && layer != "BackgroundTail")
                {
                    nonMusicLayers.Add(layer);
                }

                NonMusicLayers = nonMusicLayers.ToArray();
            }

            // Base-class Load runs last, once every default layer already has its AudioSource.
            Load();
        }

        public string[] NonMusicLayers { get; private set; }

        public void AddLayer(string layerName)
        {
            // A duplicate name is still appended to the list, while AddAudioSourceByLayer only
            // logs an error and keeps the existing source.
            _soundLayers.Add(layerName);
            AddAudioSourceByLayer(layerName);
        }

        public void RemoveLayer(string layerName)
        {
            // List.Remove drops only the first matching entry; for an unknown name,
            // RemoveAudioSourceByLayer logs an error and changes nothing else.
            _soundLayers.Remove(layerName);
            RemoveAudioSourceByLayer(layerName);
        }

        /// <summary>
        /// Creates a child GameObject named after the layer and attaches a new AudioSource; a
        /// second call for the same layer is rejected with a logged error.
        /// </summary>
        private void AddAudioSourceByLayer(string layer)
        {
            if (_audioSources.ContainsKey(layer))
            {
                Debug.LogError($"[SoundManager] Audio source is already specified for layer: {layer}");
                return;
            }

            var obj = new GameObject
            {
                transform =
                {
                    name = layer,
                }
            };

            obj.transform.SetParent(_audioSourcesRoot.transform);
            var audioSource = obj.AddComponent<AudioSource>();
            _audioSources.Add(layer, audioSource);
        }

        private void RemoveAudioSourceByLayer(string layer)
        {
            if (!_audioSources.ContainsKey(layer))
            {
                Debug.LogError($"[SoundManager] No audio source for specified layer: {layer}");
                return;
            }

            var audioSource = _audioSources[layer];
            _audioSources.Remove(layer);
            // Object.Destroy takes effect at the end of the frame, but the dictionary entry is
            // already gone, so lookups for this layer fail immediately.
            UnityEngine.Object.Destroy(audioSource.gameObject);
        }

        protected override string Directory => "Sounds/Preloaded";

        /// <summary>
        /// Last SoundInfo requested per layer; Play writes it before the clip is loaded, so a
        /// pending or cancelled load still replaces the previous entry.
        /// </summary>
        private readonly Dictionary<string, SoundInfo> _lastPlayedSoundIds = new Dictionary<string, SoundInfo>();

        /// <summary>
        /// If the future already reports completion, the clip starts at once. Otherwise the layer
        /// and loop flag are queued under that future and a completion and cancel handler pair is
        /// attached, so requests sharing one future are served oldest first.
        /// </summary>
        public void Play(SoundType soundType, string soundId, string layer, bool loop = false, string extension = ".mp3")
        {
            _lastPlayedSoundIds[layer] = new SoundInfo {SoundType = soundType, SoundId = soundId};

            var clipFuture = LoadClipFuture(soundType, soundId, extension);

            if (clipFuture.IsCompleted)
            {
                OnPlayAudioClip(layer, loop, clipFuture.Result);
            }
            else
            {
                Queue<KeyValuePair<string, bool>> pending;
                // Requests that receive the same future object share one queue instead of
                // overwriting each other's layer and loop settings.
                if (!_pendingLoads.TryGetValue(clipFuture, out pending))
                {
                    pending = new Queue<KeyValuePair<string, bool>>();
                    _pendingLoads[clipFuture] = pending;
                }
                pending.Enqueue(new KeyValuePair<string, bool>(layer, loop));
                clipFuture.Completed += OnAudioClipLoadCompleted;
                clipFuture.Cancelled += OnAudioClipLoadCanceled;
            }
        }

        /// <summary>
        /// Preloaded types look the id up in Resources[soundType], and a miss logs an error and
        /// then throws ArgumentOutOfRangeException. Dynamic types load from a lower-cased folder:
        /// DanceMusic with id "Intro" requests folder "sounds/dancemusic" and file "Intro.mp3",
        /// because only the folder string is lower-cased.
        /// </summary>
        public IFuture<AudioClip> LoadClipFuture(SoundType soundType, string soundId, string extension = ".mp3")
        {
            var soundLoadType = _soundLoadTypes[soundType];

            switch (soundLoadType)
            {
                case SoundLoadType.Preloaded:
                    AudioClip clip;
                    if (!Resources[soundType].TryGetValue(soundId, out clip))
                    {
                        Debug.LogErrorFormat("Missing clip {0}:{1}", soundType, soundId);
                    }
                    else
                    {
                        return new InstantFuture<AudioClip>(clip);
                    }
                    break;
                case SoundLoadType.Dynamic:
                    return _resourcesService.Load<AudioClip>(
                        $"Sounds/{soundType}".ToLower(),
                        $"{soundId}" + extension);
                default:
                    throw new ArgumentOutOfRangeException();
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Replaces whatever the layer's source was playing, then schedules AudioClipEnded after
        /// one clip length. The SoundInfo passed is the one stored for the layer at this moment,
        /// which for a queued load can belong to a later Play call. Neither Stop, looping nor a
        /// newer Play cancels this coroutine.
        /// </summary>
        private void OnPlayAudioClip(string layer, bool loop, AudioClip audioClip)
        {
            var audioSource = _audioSources[layer];
            audioSource.clip = audioClip;
            audioSource.loop = loop;
            audioSource.Play();
            _defaultMonoBehaviour.StartCoroutine(SignalizeAboutEndOfAudioClipAfterDelay(audioSource.clip.length, layer, _lastPlayedSoundIds[layer]));
        }

        private void OnAudioClipLoadCompleted(IFuture<AudioClip> audioFuture)
        {
            // Removes one handler pair, the counterpart of the pair added by the Play call whose
            // queued request is taken below.
            audioFuture.Completed -= OnAudioClipLoadCompleted;
            audioFuture.Cancelled -= OnAudioClipLoadCanceled;

            var request = TakePendingLoad(audioFuture);
            OnPlayAudioClip(request.Key, request.Value, audioFuture.Result);
        }

        /// <summary>
        /// Dequeues the oldest request for the future and drops the dictionary entry once its queue
        /// is empty, so finished futures do not stay as keys.
        /// </summary>
        private KeyValuePair<string, bool> TakePendingLoad(IFuture<AudioClip> audioFuture)
        {
            var pending = _pendingLoads[audioFuture];
            var request = pending.Dequeue();
            if (pending.Count == 0)
            {
                _pendingLoads.Remove(audioFuture);
            }
            return request;
        }

        /// <summary>
        /// A cancelled load discards its queued request without playing anything, so the layer's
        /// source keeps its current clip.
        /// </summary>
        private void OnAudioClipLoadCanceled(IFuture<AudioClip> audioFuture)
        {
            audioFuture.Completed -= OnAudioClipLoadCompleted;
            audioFuture.Cancelled -= OnAudioClipLoadCanceled;
            TakePendingLoad(audioFuture);
            Debug.LogError("Can't load audio clip");
        }

        /// <summary>
        /// WaitForSeconds counts scaled game time, so Time.timeScale changes when the event fires.
        /// </summary>
        private IEnumerator SignalizeAboutEndOfAudioClipAfterDelay(float delay, string layer, SoundInfo soundInfo)
        {
            yield return new WaitForSeconds(delay);

            AudioClipEnded?.Invoke(layer, soundInfo);
        }

        /// <summary>
        /// Stops every layer's source without raising AudioClipEnded, unlike Stop.
        /// </summary>
        public void StopAll()
        {
            foreach (var source in _audioSources)
            {
                source.Value.Stop();
            }
        }

        public void Stop(string layer)
        {
            var audioSource = _audioSources[layer];
            // Raises AudioClipEnded before stopping, when something was played on this layer.
            SoundInfo soundInfo;
            if (_lastPlayedSoundIds.TryGetValue(layer, out soundInfo))
            {
                AudioClipEnded?.Invoke(layer, soundInfo);
            }
            audioSource.Stop();
        }

        /// <summary>
        /// Applies the same level to each named layer, and an empty argument list changes nothing;
        /// Unity clamps AudioSource volume to the range 0 to 1.
        /// </summary>
        public void SetVolume(float level, params string[] layers)
        {
            foreach (var layer in layers)
            {
                _audioSources[layer].volume = level;
            }
        }

        /// <summary>
        /// Returns the stored SoundInfo while the layer's source is playing, or null when it is
        /// idle.
        /// </summary>
        public SoundInfo IsPlaying(string soundLayer)
        {
            var source = _audioSources[soundLayer];
            return source.isPlaying ? _lastPlayedSoundIds[soundLayer] : null;
        }
    }
}
