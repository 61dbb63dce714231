/*
 * Exposes global and local ratings as LeaderBoardData futures, events for cache updates and
 * received rewards, and the CollectReward and ResetCache commands.
 */
using System;
using Ui.Leaderboard;
using Utils;

namespace Services.RaitingService
{
  public interface ILeaderBoardService
  {
    IFuture<LeaderBoardData> GlobalRating { get; }
    
    IFuture<LeaderBoardData> LocalRating { get; }
    
    event Action CacheUpdated;
    
    event Action RatingRewardReceived;
    
    void CollectReward();
    
    void ResetCache();
  }
}
