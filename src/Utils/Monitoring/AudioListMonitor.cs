/*
 * Tracks a list of audio clip futures and reports the share that is resolved as progress. A future
 * counts when it completes or is cancelled. Start counts futures that are already resolved at once
 * and subscribes to the rest. Each handler unsubscribes both events before counting, so a future
 * is counted only once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Utils.Monitoring
{
    public class AudioListMonitor : AProcessMonitor
    {
        private readonly int _tracksCount;
        private int _tracksLoaded;
        private readonly List<IFuture<AudioClip>> _trackList;
        
        public AudioListMonitor(List<IFuture<AudioClip>> trackList)
        {
            _trackList = trackList;
            // The count is fixed here, so futures added to the list after construction are not
            // counted.
            _tracksCount = _trackList.Count;
        }

        private void FutureOnCancelled(IFuture<AudioClip> future)
        {
            future.Completed -= FutureOnCompleted;
            future.Cancelled -= FutureOnCancelled;
            Process();
        }
        
        private void FutureOnCompleted(IFuture<AudioClip> future)
        {
            future.Completed -= FutureOnCompleted;
            future.Cancelled -= FutureOnCancelled;
            Process();
        }

        private void Process()
        {
            _tracksLoaded++;
            // Example: with 4 tracks, the third counted future reports 0.75. Completion fires only
            // on the exact count.
            ReportProgress((float) _tracksLoaded / _tracksCount);
            if (_tracksLoaded == _tracksCount)
            {
                ReportCompleted();
            }
        }

        public override void Start()
        {
            // An empty list also takes this path, because All is true for it, so the monitor
            // completes at once.
            if (_trackList.All(x => x.IsCompleted || x.IsCancelled))
            {
                ReportProgress(1f);
                ReportCompleted();
                return;
            }
            foreach (var future in _trackList)
            {
                if (future.IsCompleted || future.IsCancelled)
                {
                    Process();
                    continue;
                }
                future.Completed += FutureOnCompleted;
                future.Cancelled += FutureOnCancelled;
            }
        }
    }
}
