/*
 * Sends the player's round input and total to the server as JSON and passes the next RoundData
 * pushed back through MultiplayerService on to Data listeners. Each SetParams call handles one
 * reply.
 */
using System;
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.Data.RoundData;
using DanceBattle.InputSource;
using Newtonsoft.Json;
using Services.Network;

namespace DanceBattle.DataGetters
{
  public class NetworkNextRoundDataGetter : INextRoundDataGetter
  {
    private readonly INetworkService _networkService;
    private readonly MultiplayerService _multiplayerService;

    public NetworkNextRoundDataGetter(INetworkService networkService, MultiplayerService multiplayerService)
    {
      _networkService = networkService;
      _multiplayerService = multiplayerService;
    }

    /// <summary>
    /// Starts with an empty delegate so Data can be invoked even when nothing has subscribed.
    /// </summary>
    public event Action<RoundData> Data = delegate { };

    public void SetParams(int round, List<InputEvent> input, int total)
    {
      // Subscribes before sending, so a reply that arrives right after the request is not missed.
      _multiplayerService.DanceRoundDataReceived += MultiplayerServiceOnDanceRoundDataReceived;
      _networkService.SetRoundResult(JsonConvert.SerializeObject(new RoundResult(input, total)));
    }

    private void MultiplayerServiceOnDanceRoundDataReceived(RoundData roundData)
    {
      _multiplayerService.DanceRoundDataReceived -= MultiplayerServiceOnDanceRoundDataReceived;
      Data(roundData);
    }
  }
}
