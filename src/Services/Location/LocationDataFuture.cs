/*
 * Turns one location request into a future. The loader is created and subscribed to during
 * construction. Its outcome becomes either a completed result or a cancellation with a logged
 * message. A transport failure and a response that carries an error both end as a cancellation.
 */
using System;
using Services.Network.Responses;
using UnityEngine;
using Utils;
using Utils.Network;

namespace Services.Location
{
    public class LocationDataFuture : IFuture<VisitLocationResponse.VisitLocationData>
    {
        public event Action<IFuture<VisitLocationResponse.VisitLocationData>> Completed = a => { };

        public event Action<IFuture<VisitLocationResponse.VisitLocationData>> Cancelled = a => { };

        public bool IsCompleted { get; private set; }

        public bool IsCancelled { get; private set; }
        
        public VisitLocationResponse.VisitLocationData Result { get; private set; }


        public LocationDataFuture(Func<UrlLoader<VisitLocationResponse>> provider)
        {
            var loader = provider();
            // Only the loader's two events are used; the future keeps no field referring to the
            // loader itself.
            loader.Completed += OnLoaderCompleted;
            loader.Failed += OnLoaderFailed;
        }

        private void OnLoaderCompleted(UrlLoader<VisitLocationResponse> loader)
        {
            loader.Completed -= OnLoaderCompleted;
            loader.Failed -= OnLoaderFailed;

            // A response can arrive without a transport failure and still report an error. In that
            // case its message is logged and Result stays unset.
            if (loader.Response.HasError)
            {
                DoCancel(loader.Response.error.message);
            }
            else
            {
                DoComplete(loader.Response.result);
            }
        }

        private void OnLoaderFailed(UrlLoader<VisitLocationResponse> loader, string message)
        {
            loader.Completed -= OnLoaderCompleted;
            loader.Failed -= OnLoaderFailed;
            
            DoCancel(message);
        }

        private void DoComplete(VisitLocationResponse.VisitLocationData data)
        {
            Result = data;
            IsCompleted = true;
            Completed(this);
        }

        private void DoCancel(string message)
        {
            Debug.LogError(string.Format("[LocationDataFuture] Failed to load location data: {0}", message));
            IsCancelled = true;
            Cancelled(this);
        }
    }
}
