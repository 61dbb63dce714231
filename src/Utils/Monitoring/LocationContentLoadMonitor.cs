/*
 * Reports a location content future as a single step: progress goes straight to 1 and the monitor
 * completes once the future is completed or cancelled.
 */
using static Services.Location.LocationContentFuture;

namespace Utils.Monitoring
{
    public class LocationContentLoadMonitor : AProcessMonitor
    {
        private readonly IFuture<LocationContent> _future;

        public LocationContentLoadMonitor(IFuture<LocationContent> future)
        {
            _future = future;
        }

        public override void Start()
        {
            // A future that resolved before Start completes the monitor synchronously inside
            // Start, without subscribing.
            if (_future.IsCancelled || _future.IsCompleted)
            {
                OnComplete();
                return;
            }
            _future.Completed += OnFutureDone;
            _future.Cancelled += OnFutureDone;
        }

        private void OnFutureDone(IFuture<LocationContent> obj)
        { 
            _future.Completed -= OnFutureDone;
            _future.Cancelled -= OnFutureDone;
            OnComplete();
        }

        private void OnComplete()
        {
            ReportProgress(1f);
            ReportCompleted();
        }
    }
}
