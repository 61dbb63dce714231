/*
 * Submits the final round's input and total, then waits for three server pushes through
 * MultiplayerService: the round result, the battle reward and the rating change. Each arrival
 * clears its waiting flag and calls TryToComplete, which raises Data with a BattleResultsData only
 * once all three flags are clear. The rating wait is dropped for results other than win or lose,
 * for a loss at zero initial rating, or after a one-second timeout run on the
 * DefaultMonoBehaviour. A failed or erroring submit request unsubscribes every handler and raises
 * Data with empty rewards and zero rating and score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DanceBattle.Character;
using DanceBattle.DataGetters;
using DanceBattle.DataRefreshers.Networking.Data;
using DanceBattle.InputSource;
using DanceBattle.Services;
using Newtonsoft.Json;
using Services.Network;
using Services.Network.Responses;
using Services.Network.Responses.MultiplayerService;
using UnityEngine;
using Utils;
using Utils.Network;

namespace DataGetters.LastRoundDataGetter
{
  public class NetworkLastRoundDataGetter : ILastRoundDataGetter
  {
    private readonly INetworkService _networkService;
    private readonly MultiplayerService _multiplayerService;
    private readonly CrossSceneCharacterDataProvider _characterDataProvider;

    /// <summary>
    /// Hosts the timeout coroutine, because this class is not a MonoBehaviour and cannot start
    /// coroutines itself.
    /// </summary>
    private readonly DefaultMonoBehaviour _defaultMonoBehaviour;

    /// <summary>
    /// Holds the rating change relative to the initial rating. For example, 1230 reported against
    /// an initial 1200 gives 30. It stays 0 if the rating never arrives.
    /// </summary>
    private int _rating;
    private CharacterLevelChangedResponse.Rewards _rewards;
    private int _playerScore;

    /// <summary>
    /// All three flags start true and each handler clears its own once. TryToComplete reports only
    /// when none of them is set.
    /// </summary>
    private bool _waitngForRating = true;
    private bool _waitingForReward = true;
    private bool _waitingForResult = true;

    public NetworkLastRoundDataGetter(
      INetworkService networkService,
      MultiplayerService multiplayerService,
      CrossSceneCharacterDataProvider crossSceneCharacterDataProvider,
      DefaultMonoBehaviour defaultMonoBehaviour)
    {
      _defaultMonoBehaviour = defaultMonoBehaviour;
      _networkService = networkService;
      _multiplayerService = multiplayerService;
      _characterDataProvider = crossSceneCharacterDataProvider;
    }

    public event Action<BattleResultsData> Data = delegate { };

    public void SetParams(List<InputEvent> input, int total)
    {
      _multiplayerService.DanceRatingChanged += MultiplayerServiceOnDanceRatingChanged;
      _multiplayerService.DanceBattleRewardReceived += MultiplayerServiceOnDanceBattleRewardReceived;
      _multiplayerService.DanceRoundResultReceived += MultiplayerServiceOnDanceRoundResultReceived;

      // The handlers are attached before the request goes out, so none of the pushes can be
      // missed.
      var getter = _networkService.SetRoundResult(JsonConvert.SerializeObject(new RoundResult(input, total)));
      getter.Completed += LoaderOnCompleted;
      getter.Failed += LoaderOnFailed;
    }

    private void MultiplayerServiceOnDanceRoundResultReceived(DanceRoundResultResponse result)
    {
      _multiplayerService.DanceRoundResultReceived -= MultiplayerServiceOnDanceRoundResultReceived;
      _waitingForResult = false;
      // A result that is neither "win" nor "lose", or a loss from a zero initial rating, clears the
      // rating wait.
      if (result.WinType != "win" && result.WinType != "lose" || result.WinType == "lose" && _characterDataProvider.InitialRating == 0)
      {
        _multiplayerService.DanceRatingChanged -= MultiplayerServiceOnDanceRatingChanged;
        _waitngForRating = false;
      }

      _playerScore = result.Result;
      // A rating that is still expected gets one second to arrive before the result is reported
      // without it.
      if (_waitngForRating)
      {
        _defaultMonoBehaviour.StartCoroutine(WaitASecond());
      }
      else
      {
        TryToComplete();
      }
    }

    private IEnumerator WaitASecond()
    {
      yield return new WaitForSeconds(1f);
      // If the rating arrived during the wait, its handler has already unsubscribed and called
      // TryToComplete, so there is nothing left to do here.
      if (!_waitngForRating)
      {
        yield break;
      }
      _multiplayerService.DanceRatingChanged -= MultiplayerServiceOnDanceRatingChanged;
      _waitngForRating = false;
      TryToComplete();
    }

    private void LoaderOnFailed(UrlLoader<OkResponse> loader, string error)
    {
      loader.Completed -= LoaderOnCompleted;
      loader.Failed -= LoaderOnFailed;
      Debug.LogErrorFormat("Failed to get battle result {0}", error);

      _multiplayerService.DanceRatingChanged -= MultiplayerServiceOnDanceRatingChanged;
      _multiplayerService.DanceBattleRewardReceived -= MultiplayerServiceOnDanceBattleRewardReceived;
      _multiplayerService.DanceRoundResultReceived -= MultiplayerServiceOnDanceRoundResultReceived;
      // Reports zeroed results so that listeners still get a callback even though the submit
      // failed.
      Data(new BattleResultsData(new CharacterLevelChangedResponse.Rewards(), 0, 0));
    }

    private void LoaderOnCompleted(UrlLoader<OkResponse> loader)
    {
      loader.Completed -= LoaderOnCompleted;
      loader.Failed -= LoaderOnFailed;
      // A successful submit needs no further action here, because the results come from the
      // multiplayer events.
      if (loader.Response.HasError)
      {
        Debug.LogErrorFormat("Failed to get battle result {0}", loader.Response.error);

        _multiplayerService.DanceRatingChanged -= MultiplayerServiceOnDanceRatingChanged;
        _multiplayerService.DanceBattleRewardReceived -= MultiplayerServiceOnDanceBattleRewardReceived;
        _multiplayerService.DanceRoundResultReceived -= MultiplayerServiceOnDanceRoundResultReceived;
        Data(new BattleResultsData(new CharacterLevelChangedResponse.Rewards(), 0, 0));
      }
    }


    private void MultiplayerServiceOnDanceRatingChanged(DanceRatingChangedResponse danceRatingChangedResponse)
    {
      _waitngForRating = false;
      _multiplayerService.DanceRatingChanged -= MultiplayerServiceOnDanceRatingChanged;
      _rating = danceRatingChangedResponse.dance_rating - _characterDataProvider.InitialRating;

      TryToComplete();
    }


    private void MultiplayerServiceOnDanceBattleRewardReceived(
      CharacterLevelChangedResponse.Rewards rewards)
    {
      _waitingForReward = false;
      _multiplayerService.DanceBattleRewardReceived -= MultiplayerServiceOnDanceBattleRewardReceived;
      _rewards = rewards;
      TryToComplete();
    }

    /// <summary>
    /// Called after every arrival and from the timeout. Whichever call clears the last flag
    /// triggers the report.
    /// </summary>
    private void TryToComplete()
    {
      if (_waitingForResult || _waitingForReward || _waitngForRating)
      {
        return;
      }

      Data(new BattleResultsData(_rewards, _rating, _playerScore));
    }
  }
}
