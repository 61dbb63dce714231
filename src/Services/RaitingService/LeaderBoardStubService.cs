/*
 * Serves fixed ratings that are read once from a bundled JSON resource instead of the network.
 * Reward collection and cache reset do nothing, and its events are never raised.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Utils;

namespace Services.RaitingService
{
    public class LeaderBoardStubService : ILeaderBoardService
    {
        public LeaderBoardStubService()
        {
            // The resource must be a TextAsset whose JSON maps "global" and "local" to leaderboard
            // data; a missing key throws KeyNotFoundException.
            var path = "Configs/ratingStub";
            var json = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
            var data = JsonConvert.DeserializeObject<Dictionary<string, Ui.Leaderboard.LeaderBoardData>>(json.text);
            var global = data["global"];
            var local = data["local"];
            GlobalRating = new InstantFuture<Ui.Leaderboard.LeaderBoardData>(global);
            LocalRating = new InstantFuture<Ui.Leaderboard.LeaderBoardData>(local);
        }

        public IFuture<Ui.Leaderboard.LeaderBoardData> GlobalRating { get; private set; }
        public IFuture<Ui.Leaderboard.LeaderBoardData> LocalRating { get; private set; }

        public event Action CacheUpdated;
        public event Action RatingRewardReceived;

        public void CollectReward()
        {
        }

        public void ResetCache()
        {
        }
    }
}
