/*
 * Measures how far the map has shown a location's static objects. Once the location content future
 * resolves, it counts MapModel.ObjectAdded events and reports the counted share as progress. An
 * object counts when its render data future completes or is cancelled. A cancelled content future,
 * or content with no objects, completes at once at full progress. Start checks the content
 * future's state first and otherwise subscribes to it, removing both handlers when either one
 * fires.
 */
using System.Linq;
using Map;
using Map.Objects.Static;
using static Services.Location.LocationContentFuture;

namespace Utils.Monitoring
// ReSharper disable once CheckNamespace
{
    public class StaticObjectsAddMonitor : AProcessMonitor
    {
        private readonly IFuture<LocationContent> _future;
        private readonly MapModel _map;
        private int _totalObjectsToAdd;
        private int _objectsAdded;

        public StaticObjectsAddMonitor(IFuture<LocationContent> future, MapModel map)
        {
            _future = future;
            _map = map;
        }

        public override void Start()
        {
            if (_future.IsCancelled)
            {
                ReportProgress(1f);
                ReportCompleted();
                return;
            }
            if (_future.IsCompleted)
            {
                DoProceed(_future.Result);
                return;
            }
            _future.Completed += OnFutureCompleted;
            _future.Cancelled += OnFutureCancelled;
        }

        private void OnFutureCompleted(IFuture<LocationContent> obj)
        {
            _future.Completed -= OnFutureCompleted;
            _future.Cancelled -= OnFutureCancelled;
            DoProceed(_future.Result);
        }

        private void OnFutureCancelled(IFuture<LocationContent> obj)
        {
            _future.Completed -= OnFutureCompleted;
            _future.Cancelled -= OnFutureCancelled;
            ReportProgress(1f);
            ReportCompleted();
        }

        private void DoProceed(LocationContent data)
        {
            // Unlike the character monitor, the target here is exactly the object count, so 5
            // objects give steps of 0.2.
            _totalObjectsToAdd = data.Objects.Count();
            _objectsAdded = 0;
            // With zero objects there is no event left to count, so the monitor completes here
            // instead of subscribing.
            if (_totalObjectsToAdd == 0)
            {
                ReportProgress(1f);
                ReportCompleted();
                return;
            }
            _map.ObjectAdded += OnObjectAdded;
        }

        private void OnObjectAdded(StaticObjectModel obj)
        {
            // Render data that is already resolved counts immediately. Otherwise both handlers are
            // attached, and each detaches both before counting, so an object counts once.
            if (obj.DataFuture.IsCompleted || obj.DataFuture.IsCancelled)
            {
                Process();
            }
            else
            {
                obj.DataFuture.Completed += DataFutureOnCompleted;
                obj.DataFuture.Cancelled += DataFutureOnCancelled;   
            }
        }

        private void DataFutureOnCompleted(IFuture<RenderData> future)
        {
            future.Completed -= DataFutureOnCompleted;
            future.Cancelled -= DataFutureOnCancelled;
            Process();
        }
        
        private void DataFutureOnCancelled(IFuture<RenderData> future)
        {
            future.Completed -= DataFutureOnCompleted;
            future.Cancelled -= DataFutureOnCancelled;
            Process();
        }

        private void Process()
        {
            _objectsAdded++;
            ReportProgress((float) _objectsAdded / _totalObjectsToAdd);
            // On reaching the target the monitor detaches from ObjectAdded, so later additions are
            // ignored.
            if (_objectsAdded >= _totalObjectsToAdd)
            {
                _map.ObjectAdded -= OnObjectAdded;
                ReportCompleted();
            }
        }
    }
}
