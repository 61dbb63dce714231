/*
 * Requests the tutorial config from the network service and raises Data with the returned map of
 * checkpoint lists. Both loader handlers detach both callbacks first, so each request is handled
 * once. On a failure or an error response the problem is only logged and Data is not raised.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network;
using Services.Network.Responses;
using Services.Tutorial;
using UnityEngine;
using Utils.Network;

namespace DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter
{
  public class NetworkTutorialDataGetter : ITutorialDataGetter
  {
    private readonly INetworkService _networkService;
    /// <summary>
    /// Holds the last successfully received config and stays null until a request succeeds.
    /// </summary>
    private Dictionary<string, List<Checkpoint>> _tutorialConfigs;
    public event Action<Dictionary<string, List<Checkpoint>>> Data = delegate { };

    public NetworkTutorialDataGetter(INetworkService networkService)
    {
      _tutorialConfigs = null;
      _networkService = networkService;
    }

    public void SetParams()
    {
      var loader = _networkService.GetTutorialConfig();
      loader.Completed += GetTutorialConfigUrlLoaderOnCompleted;
      loader.Failed += GetTutorialConfigUrlLoaderOnFailed;
    }

    private void GetTutorialConfigUrlLoaderOnCompleted(UrlLoader<GetTutorialConfigResponse> urlLoader)
    {
      urlLoader.Completed -= GetTutorialConfigUrlLoaderOnCompleted;
      urlLoader.Failed -= GetTutorialConfigUrlLoaderOnFailed;
      // An error payload still arrives through Completed, so it has to be checked before result is
      // read.
      if (urlLoader.Response.HasError)
      {
        Debug.LogErrorFormat("[NetworkTutorialDataGetter] Getting of tutorial config completed with error: {0}.",
          urlLoader.Response.error);
        return;
      }

      _tutorialConfigs = urlLoader.Response.result;
      TryToComplete();
    }

    private void GetTutorialConfigUrlLoaderOnFailed(UrlLoader<GetTutorialConfigResponse> urlLoader, string error)
    {
      urlLoader.Completed -= GetTutorialConfigUrlLoaderOnCompleted;
      urlLoader.Failed -= GetTutorialConfigUrlLoaderOnFailed;
      Debug.LogErrorFormat("[NetworkTutorialDataGetter] Getting of tutorial config failed with error: {0}.",
        urlLoader.Response.error);
    }


    /// <summary>
    /// Raises Data with the stored config; only the success path of the completion handler calls
    /// it.
    /// </summary>
    private void TryToComplete()
    {
      Data(_tutorialConfigs);
    }
  }
}
