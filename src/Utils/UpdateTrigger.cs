/*
 * Waits until a start time plus a duration has passed, then builds a request from the supplied
 * loader factory and logs any failure. TryStart does nothing unless both values are given. Stop
 * forwards to a watcher that has not yet fired.
 */
using System;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;

namespace Utils
{
    public class UpdateTrigger
    {
        private Func<UrlLoader<OkResponse>> _triggerLoader;
        private DelayedCallback _watcher = new DelayedCallback();
        
        public void TryStart(DateTime? startDatetime, TimeSpan? duration, Func<UrlLoader<OkResponse>> loader)
        {
            if (duration == null || startDatetime == null)
            {
                return;
            }

            _triggerLoader = loader;
            
            DateTime endTime = startDatetime.Value + duration.Value;
            // DateTime.Now is local time, so startDatetime is compared as a local time. An end
            // time 10 seconds in the past gives -10 here.
            var remainingTime = (endTime - DateTime.Now).TotalSeconds;
            
            _watcher = _watcher ?? new DelayedCallback();
            _watcher.Start(OnTimerEnd, (float)remainingTime);
        }

        public void Stop()
        {
            _watcher?.Stop();
        }

        private void OnTimerEnd()
        {
            // The watcher is set to null after it fires, so a later Stop does nothing and TryStart
            // creates a new one.
            _watcher = null;
            var loader = _triggerLoader.Invoke();
            // The handlers are attached after the factory returns, so the loader has to report its
            // result later rather than during Invoke.
            loader.Completed += LoaderComolete;
            loader.Failed += LoaderFailed;
        }

        private void LoaderFailed(UrlLoader<OkResponse> urlLoader, string s)
        {
            Debug.LogErrorFormat("Failed to trigger quest for update {0}", s);
        }

        /// <summary>
        /// A completed request still counts as a failure when its response has HasError set, and
        /// that error text is logged.
        /// </summary>
        private void LoaderComolete(UrlLoader<OkResponse> urlLoader)
        {
            if (urlLoader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to trigger quest for update {0}", urlLoader.Response.error);
            }
        }
    }
}
