/*
 * Measures how far the map has shown a location's characters. Once the location content future
 * resolves, it listens to MapModel.AvatarAdded and counts each avatar whose display data future
 * completes or is cancelled. A cancelled content future completes the monitor immediately at full
 * progress. If the content is already available, Start goes straight to counting. Otherwise it
 * subscribes to the content future and removes both handlers on whichever one fires.
 */
using System.Linq;
using Map;
using Map.Objects.Characters;
using static Services.Location.LocationContentFuture;
using Services.Skinning;

namespace Utils.Monitoring
// ReSharper disable once CheckNamespace
{
    public class CharacterAddMonitor : AProcessMonitor
    {
        private readonly IFuture<LocationContent> _future;
        private readonly MapModel _map;
        private int _totalCharactersToAdd;
        private int _charactersAdded;

        public CharacterAddMonitor(IFuture<LocationContent> future, MapModel map)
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
            // The target is one more than the listed characters, so completion needs one extra
            // counted avatar. With 3 characters the target is 4, and each counted avatar adds
            // 0.25.
            _totalCharactersToAdd = data.Characters.Count() + 1;
            _charactersAdded = 0;
            // This monitor does not see avatars that were added to the map before this
            // subscription.
            _map.AvatarAdded += OnAvatarAdded;
        }

        private void OnAvatarAdded(ACharacterViewModel obj)
        {
            // Display data that is already resolved counts at once. Otherwise the avatar counts
            // when its data future completes or is cancelled, and each handler detaches both
            // events first.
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

        private void DataFutureOnCompleted(IFuture<CharacterDisplayData> future)
        {
            future.Completed -= DataFutureOnCompleted;
            future.Cancelled -= DataFutureOnCancelled;
            Process();
        }
        
        private void DataFutureOnCancelled(IFuture<CharacterDisplayData> future)
        {
            future.Completed -= DataFutureOnCompleted;
            future.Cancelled -= DataFutureOnCancelled;
            Process();
        }

        private void Process()
        {
            _charactersAdded++;
            ReportProgress((float) _charactersAdded / _totalCharactersToAdd);
            // The check uses >=, and the monitor detaches from AvatarAdded on reaching the target,
            // so later avatars are not counted.
            if (_charactersAdded >= _totalCharactersToAdd)
            {
                _map.AvatarAdded -= OnAvatarAdded;
                ReportCompleted();
            }
        }
    }
}
