/*
 * Plays clips by type and id on named layers, with optional looping. Layers can be added, removed
 * or stopped. IsPlaying returns a SoundInfo for a layer rather than a bool.
 */
using System;

namespace Services.Sound
{
    public interface ISoundManager
    {
        void Play(SoundType soundType, string soundId, string layer, bool loop = false, string extension = ".mp3");

        SoundInfo IsPlaying(string soundLayer);
        
        void StopAll();

        void Stop(string layer);
        
        event Action <string, SoundInfo> AudioClipEnded;

        void AddLayer(string layer);

        void RemoveLayer(string layer);
    }
}
