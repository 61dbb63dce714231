/*
 * Implements ILeaderBoardService over the network. Global and group ratings come from two
 * LeaderBoardCacher instances, and both of their CacheUpdated events are forwarded to this
 * service's own. Reward collection is a separate request that raises RatingRewardReceived on
 * success.
 */
using System;
using Services.Network;
using UnityEngine;
using Utils;

namespace Services.RaitingService
{
    public class LeaderBoardService : ILeaderBoardService
    {
        private readonly GlobalLeaderBoardDataFuture.Factory _globalLeaderBoardDataFutureFactory;
        private readonly GroupLeaderBoardDataFuture.Factory _groupLeaderBoardDataFutureFactory;

        private readonly INetworkService _networkService;

        private readonly LeaderBoardCacher<GlobalLeaderBoardDataFuture> _globalLeaderBoardCacher;
        private readonly LeaderBoardCacher<GroupLeaderBoardDataFuture> _groupLeaderBoardCacher;

        public event Action CacheUpdated = delegate { };
        public event Action RatingRewardReceived = delegate { };

        public LeaderBoardService(
            GlobalLeaderBoardDataFuture.Factory globalLeaderBoardDataFutureFactory,
            GroupLeaderBoardDataFuture.Factory groupLeaderBoardDataFutureFactory,
            INetworkService networkService)
        {
            _globalLeaderBoardDataFutureFactory = globalLeaderBoardDataFutureFactory;
            _groupLeaderBoardDataFutureFactory = groupLeaderBoardDataFutureFactory;
            _networkService = networkService;

            _globalLeaderBoardCacher = new LeaderBoardCacher<GlobalLeaderBoardDataFuture>(
                _globalLeaderBoardDataFutureFactory);
            // Either cacher replacing or clearing its future raises the one CacheUpdated here, so
            // listeners cannot tell which board changed.
            _globalLeaderBoardCacher.CacheUpdated += () => CacheUpdated();

            _groupLeaderBoardCacher = new LeaderBoardCacher<GroupLeaderBoardDataFuture>(
                _groupLeaderBoardDataFutureFactory);
            _groupLeaderBoardCacher.CacheUpdated += () => CacheUpdated();
        }

        public IFuture<Ui.Leaderboard.LeaderBoardData> GlobalRating
        {
            // Each read may start a new request if the cached future is missing, cancelled or
            // stale.
            get { return _globalLeaderBoardCacher.LeaderBoard; }
        }

        public IFuture<Ui.Leaderboard.LeaderBoardData> LocalRating
        {
            get { return _groupLeaderBoardCacher.LeaderBoard; }
        }

        /// <summary>
        /// Every call sends a new request and subscribes to that loader, so repeated calls give
        /// separate requests, each handled on its own.
        /// </summary>
        public void CollectReward()
        {
            var loader = _networkService.CollectLeaderBoardReward();
            loader.Completed += LoaderOnCompleted;
            loader.Failed += LoaderOnFailed;
        }

        private void LoaderOnFailed(Utils.Network.UrlLoader<Services.Network.Responses.OkResponse> loader, string error)
        {
            // Both handlers come off the loader on either outcome, so each request is handled
            // once.
            loader.Completed -= LoaderOnCompleted;
            loader.Failed -= LoaderOnFailed;
            Debug.LogErrorFormat("Failed to collect reward {0}", error);
        }

        private void LoaderOnCompleted(Utils.Network.UrlLoader<Services.Network.Responses.OkResponse> loader)
        {
            loader.Completed -= LoaderOnCompleted;
            loader.Failed -= LoaderOnFailed;

            // An error in the response is only logged; RatingRewardReceived fires only for a
            // response without an error.
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to collect reward {0}", loader.Response.error);
                return;
            }

            RatingRewardReceived();
        }

        public void ResetCache()
        {
            // Clearing both caches raises CacheUpdated twice, and the next rating read fetches
            // fresh data.
            _globalLeaderBoardCacher.ResetCache();
            _groupLeaderBoardCacher.ResetCache();
        }
    }
}
