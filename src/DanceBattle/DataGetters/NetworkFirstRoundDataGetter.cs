/*
 * Gets first-round data over the network. SetParams subscribes to two multiplayer service events
 * and then sends the request. Each handler unsubscribes after its first call and stores its
 * payload. Data is raised once both payloads are stored, whichever arrives first, and not before.
 */
using System;
using DanceBattle.DataRefreshers.Networking.Data.CharacterData;
using DanceBattle.DataRefreshers.Networking.Data.RoundData;
using DanceBattle.InputSource;
using Services.Network;
using UnityEngine;

namespace DanceBattle.DataGetters
{
    public class NetworkFirstRoundDataGetter : IFirstRoundDataGetter
    {
        public event Action<FirstRoundData> Data      = a => {};
        
        private readonly INetworkService _network;
        private readonly MultiplayerService _multiplayerService;

        private DanceBattleParticipantsData _danceBattleParticipantsData = null;
        private RoundData                   _roundData = null;

        public NetworkFirstRoundDataGetter(INetworkService network, MultiplayerService multiplayerService)
        {
            _network                 = network;
            _multiplayerService      = multiplayerService;
        }

            
        public void SetParams()
        {
            // Subscribing comes before the request, so a reply raised during the request call is
            // not missed.
            _multiplayerService.BattleRequestAccepted+=MultiplayerServiceOnBattleRequestAccepted;
            _multiplayerService.DanceRoundDataReceived+=MultiplayerServiceOnDanceRoundDataReceived;
                
            _network.FirstDanceRoundRequest();
        }

        private void MultiplayerServiceOnBattleRequestAccepted(DanceBattleParticipantsData danceBattleParticipantData)
        {
            // Unsubscribing here means only the first acceptance after SetParams is stored.
            _multiplayerService.BattleRequestAccepted-=MultiplayerServiceOnBattleRequestAccepted;
            _danceBattleParticipantsData = danceBattleParticipantData;
            TryToComplete();
        }

        private void MultiplayerServiceOnDanceRoundDataReceived(RoundData roundData)
        {
            _multiplayerService.DanceRoundDataReceived-=MultiplayerServiceOnDanceRoundDataReceived;
            _roundData = roundData;
            TryToComplete();
        }

        private void TryToComplete()
        {
            // Stored payloads are never cleared. On another SetParams, the first new reply
            // therefore meets this check together with the earlier value of the other payload.
            if (_roundData == null || _danceBattleParticipantsData == null)
                return;
            
            Data(new FirstRoundData(_roundData, _danceBattleParticipantsData));
        }
    }
}
