/*
 * Loads an AudioClip as a future from a sound type and id. The extension defaults to ".mp3".
 */
using Services.Sound;
using UnityEngine;
using Utils;

namespace Services.Sound
{
    public interface ISoundLoader
    {
        IFuture<AudioClip> LoadClipFuture(SoundType soundType, string soundId, string extension = ".mp3");
    }
}
