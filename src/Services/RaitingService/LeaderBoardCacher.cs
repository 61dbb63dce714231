/*
 * Keeps one leaderboard future of a given type and hands it out until it fails or its data goes
 * stale. CacheUpdated is raised whenever the cached future is replaced or cleared.
 */
using System;
using Utils;
using Zenject;

namespace Services.RaitingService
{
    public class LeaderBoardCacher<T> where T : GetLeaderBoardDataFuture
    {
        public event Action CacheUpdated = delegate { };

        private T __cache;

        private readonly IFactory<T> _factory;

        public LeaderBoardCacher(IFactory<T> factory)
        {
            _factory = factory;
        }

        private T _cache
        {
            get { return __cache; }
            set
            {
                __cache = value;
                CacheUpdated();
            }
        }

        public void ResetCache()
        {
            _cache = null;
        }

        public IFuture<Ui.Leaderboard.LeaderBoardData> LeaderBoard
        {
            get
            {
                // && binds tighter than ||, so a completed future is replaced only after
                // NextUpdateDateTime has passed. A pending future is returned as is, so callers
                // share one request.
                if (_cache == null ||
                    _cache.IsCancelled ||
                    _cache.IsCompleted && _cache.Result.NextUpdateDateTime < DateTime.Now)
                {
                    _cache = _factory.Create();
                }
                return _cache;
            }
        }
    }
}
