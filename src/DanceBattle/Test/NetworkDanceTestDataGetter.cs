/*
 * Posts the recorded timeline, the player's input events and the difficulty multiplier to the
 * server's dance test endpoint, then passes the per-action results to whoever listens on Data.
 * Each SetParams call makes its own signed request and loader. On either outcome, the handlers
 * detach themselves from that loader.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DanceBattle.Networking.RoundData;
using DanceBattle.InputSource;
using Newtonsoft.Json;
using Services.Network;
using UnityEngine;
using Utils.Network;

namespace DanceBattle.Test
{
    /// <summary>
    /// Sends the recorded timeline and input to the server and raises the server's scoring of each
    /// action, for the test runner to compare with the local replay.
    /// </summary>
    public class NetworkDanceTestDataGetter : IDanceTestDataGetter
    {
        private readonly NetworkService _networkService;

        /// <summary>
        /// Starts with an empty handler so it can be raised when nothing is subscribed.
        /// </summary>
        public event Action<List<DanceTestActionResult>> Data = _ => { };

        public NetworkDanceTestDataGetter(NetworkService networkService)
        {
            _networkService = networkService;
        }

        public void SetParams(List<SampleData> timeLine, List<InputEvent> input, float complexityMulti)
        {
            var request = _networkService.GetSignedRequest("api/dance/test");
            request.AddField("timeline", JsonConvert.SerializeObject(timeLine));
            request.AddField("user_actions", JsonConvert.SerializeObject(input));
            // Invariant culture keeps the decimal point a dot: 1.5, never 1,5 on a comma locale.
            request.AddField("difficulty_mp", complexityMulti.ToString(CultureInfo.InvariantCulture));
            var loader = new UrlLoader<GetTestActionsResponse>(request);
            loader.Completed += OnCompleted;
            loader.Failed += OnFailed;
        }

        private void OnCompleted(UrlLoader<GetTestActionsResponse> loader)
        {
            loader.Completed -= OnCompleted;
            loader.Failed -= OnFailed;
            Data(loader.Response.result);
        }

        /// <summary>
        /// A failure is only logged. Data is not raised, so a listener gets nothing for this
        /// request.
        /// </summary>
        private void OnFailed(UrlLoader<GetTestActionsResponse> loader, string error)
        {
            loader.Completed -= OnCompleted;
            loader.Failed -= OnFailed;
            Debug.LogErrorFormat("Failed to get the server's test actions: {0}", error);
        }
    }
}
