/*
 * Wraps one leaderboard network request as an IFuture. The base class subscribes to the loader its
 * subclass supplies, then reports the outcome as Completed with a Result, or as Cancelled. The
 * global and group subclasses differ only in which INetworkService call gives the loader. Each
 * subclass calls OnReady from its constructor after setting the service field, because the
 * UrlLoader getter needs that field.
 */
using System;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils;
using Utils.Network;

namespace Services.RaitingService
{
    public abstract class GetLeaderBoardDataFuture : IFuture<Ui.Leaderboard.LeaderBoardData>
    {
        /// <summary>
        /// Both events start with an empty handler so they can be raised without a null check.
        /// </summary>
        public event Action<IFuture<Ui.Leaderboard.LeaderBoardData>> Completed = delegate { };
        public event Action<IFuture<Ui.Leaderboard.LeaderBoardData>> Cancelled = delegate { };

        protected abstract UrlLoader<GetLeaderBoardResponse> UrlLoader { get; }

        /// <summary>
        /// Reads UrlLoader only once here; the subclass getters ask the network service for a new
        /// loader on every read.
        /// </summary>
        protected void OnReady()
        {
            var loader = UrlLoader;
            loader.Failed += LoaderOnFailed;
            loader.Completed += LoaderOnCompleted;
        }

        private void LoaderOnCompleted(UrlLoader<GetLeaderBoardResponse> loader)
        {
            // Both handlers come off this loader whichever event fires, so each outcome is
            // reported only once.
            loader.Failed -= LoaderOnFailed;
            loader.Completed -= LoaderOnCompleted;

            // A response that arrives carrying an error is handled like a transport failure: the
            // future is cancelled and Result stays unset.
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to get leaderboard data: {0}", loader.Response.error);
                IsCancelled = true;
                IsCompleted = false;
                Cancelled(this);
                return;
            }

            Result = loader.Response.result;
            IsCancelled = false;
            IsCompleted = true;
            Completed(this);
        }

        private void LoaderOnFailed(UrlLoader<GetLeaderBoardResponse> loader, string error)
        {
            loader.Failed -= LoaderOnFailed;
            loader.Completed -= LoaderOnCompleted;
            Debug.LogErrorFormat("Failed to get leaderboard data: {0}", error);
            IsCancelled = true;
            IsCompleted = false;
            Cancelled(this);
        }

        public Ui.Leaderboard.LeaderBoardData Result { get; private set; }

        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }
    }

    public class GlobalLeaderBoardDataFuture : GetLeaderBoardDataFuture
    {
        private readonly INetworkService _networkService;

        public GlobalLeaderBoardDataFuture(INetworkService networkService)
        {
            _networkService = networkService;
            // Must come after the assignment above, since OnReady reads UrlLoader and that getter
            // uses _networkService.
            OnReady();
        }

        protected override UrlLoader<GetLeaderBoardResponse> UrlLoader
        {
            get { return _networkService.GetGlobalLeaderBoard(); }
        }

        public class Factory : Zenject.PlaceholderFactory<GlobalLeaderBoardDataFuture>
        {
        }
    }

    public class GroupLeaderBoardDataFuture : GetLeaderBoardDataFuture
    {
        private readonly INetworkService _networkService;

        public GroupLeaderBoardDataFuture(INetworkService networkService)
        {
            _networkService = networkService;
            OnReady();
        }

        protected override UrlLoader<GetLeaderBoardResponse> UrlLoader
        {
            get { return _networkService.GetGroupLeaderBoard(); }
        }

        public class Factory : Zenject.PlaceholderFactory<GroupLeaderBoardDataFuture>
        {
        }
    }
}
