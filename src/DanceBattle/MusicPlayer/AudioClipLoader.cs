/*
 * Starts loading one ".ogg" clip for each remaining track name through the sound loader, and sets
 * IsReady once a collection future over all of those loads completes. CreateMusicList returns the
 * individual futures at once, so callers can use each clip as it arrives. Whichever of the
 * collection's completion or cancellation handlers runs first detaches both handlers. Cancellation
 * only logs an error and leaves IsReady false.
 */
using System.Collections.Generic;
using Services.Sound;
using UnityEngine;
using Utils;
using WebSocketSharp;

namespace DanceBattle.MusicPlayer
{
    public class AudioClipLoader
    {
        private readonly ISoundLoader _soundLoader;
        private readonly SoundType _soundType;

        public AudioClipLoader(ISoundLoader soundLoader, SoundType soundType)
        {
            _soundLoader = soundLoader;
            _soundType = soundType;

            IsReady = false;
        }

        public bool IsReady { get; private set; }

        public List<IFuture<AudioClip>> CreateMusicList(List<string> tracks)
        {
            // Entries matching Ext.IsNullOrEmpty are removed from the caller's own list, which is
            // changed in place rather than copied.
            tracks.RemoveAll(Ext.IsNullOrEmpty);
            
            var musicList = new List<IFuture<AudioClip>>();

            foreach (var track in tracks)
            {
                musicList.Add(_soundLoader.LoadClipFuture(_soundType, track, ".ogg"));
            }

            var futureCollection = new FutureCollectionFuture<AudioClip>(musicList);

            futureCollection.Completed += FutureCollectionOnCompleted;
            futureCollection.Cancelled += FutureCollectionOnCancelled;

            // If the collection has already finished by the time the handlers are attached, they
            // are called directly here instead of waiting for an event.
            if (futureCollection.IsCompleted) FutureCollectionOnCompleted(futureCollection);

            if (futureCollection.IsCancelled) FutureCollectionOnCancelled(futureCollection);

            return musicList;
        }

        private void FutureCollectionOnCancelled(IFuture<IEnumerable<IFuture<AudioClip>>> futureCollection)
        {
            futureCollection.Completed -= FutureCollectionOnCompleted;
            futureCollection.Cancelled -= FutureCollectionOnCancelled;

            Debug.LogError("Can't load audio clips");
        }

        private void FutureCollectionOnCompleted(IFuture<IEnumerable<IFuture<AudioClip>>> futureCollection)
        {
            futureCollection.Completed -= FutureCollectionOnCompleted;
            futureCollection.Cancelled -= FutureCollectionOnCancelled;

            IsReady = true;
        }
    }
}
