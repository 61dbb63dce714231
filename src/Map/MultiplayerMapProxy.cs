/*
 * Mirrors other players' characters onto the local map from multiplayer events. Enter and move
 * events request a character's state over the network unless the character is already present,
 * already being requested, is the local player, or a location is loading. Ids with a request in
 * flight are tracked in a list. A leave event either cancels an in-flight request by dropping its
 * id or removes the character from the map. On completion the state is registered with the stats
 * service and a view model is built at the obstacle map's spawn point and added to the map. Init
 * must be called to subscribe; the main-scene destroy signal unsubscribes.
 */
using System;
using System.Collections.Generic;
using Map.Objects.Characters;
using Map.Obstacles;
using Services;
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;
using Zenject;

namespace Map
{
    public class MultiplayerMapProxy
    {
        [Inject] private NetworkService _network;
        [Inject] private Services.Network.MultiplayerService _multiplayerService;
        [Inject] private LocationService _locationService;
        [Inject] private MapModel _map;
        [Inject] private ObstacleMapModel _obstacleMap;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private CharacterStatsService _characterStatsService;
        [Inject] private CharacterViewModelFactory _characterViewModelViewModelModelFactory;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        /// <summary>
        /// Ids with a state request in flight; it blocks duplicate requests and tells the
        /// completion handler whether a leave has cancelled the request.
        /// </summary>
        private readonly List<int> _charactersLoading = new List<int>();

        public void Init()
        {
            Subscribe();
        }

        private void Subscribe()
        {
            // Listening for scene teardown lets the proxy detach from the multiplayer service
            // without an explicit call.
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            
            _multiplayerService.CharacterEntered += OnCharacterEntered;
            _multiplayerService.CharacterLeaved += OnCharacterLeaved;
            _multiplayerService.CharacterMoved += OnCharacterMoved;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            
            _multiplayerService.CharacterEntered -= OnCharacterEntered;
            _multiplayerService.CharacterLeaved -= OnCharacterLeaved;
            _multiplayerService.CharacterMoved -= OnCharacterMoved;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        private void OnCharacterMoved(Services.Network.Responses.MultiplayerService.CharacterMapMoveEventData characterMapMoveEventData)
        {
            // A move is handled as an enter built from the character id alone, so a move from a
            // character not yet on the map starts loading it, while moves of known characters stop
            // at the checks below.
            var characterMapEventData = new Services.Network.Responses.MultiplayerService.CharacterMapEventData();
            characterMapEventData.CharacterId = characterMapMoveEventData.CharacterId;
            
            OnCharacterEntered(characterMapEventData);
        }

        private void OnCharacterEntered(Services.Network.Responses.MultiplayerService.CharacterMapEventData characterMapEventData)
        {
            var characterId = characterMapEventData.CharacterId;

            // Events that arrive while a location is loading are dropped, not queued.
            if (_locationService.IsLoading)
            {
                return;
            }
            
            if (_map.GetCharacterById(characterId) != null)
            {
                return;
            }

            if (characterId == _characterStateService.CharacterId)
            {
                return;
            }

            if (_charactersLoading.Contains(characterId))
            {
                return;
            }
            
            // Marked before the request is sent, so repeated enter or move events for the same id
            // return early until the request finishes.
            _charactersLoading.Add(characterId);

            // A one-element id array; OnLoaderCompleted relies on exactly one result coming back.
            var loader = _network.GetCharacterStates(new int[] {characterId});
            loader.Completed += OnLoaderCompleted;
            loader.Failed += OnLoaderFailed;
        }

        private void OnCharacterLeaved(Services.Network.Responses.MultiplayerService.CharacterMapEventData characterMapEventData)
        {
            var characterId = characterMapEventData.CharacterId;

            if (_characterStateService.CharacterId == characterId)
            {
                return;
            }

            // Leaving mid-request only removes the id; the completion handler later finds it
            // missing and discards the response.
            if (_charactersLoading.Contains(characterId))
            {
                _charactersLoading.Remove(characterId);
                return;
            }
            
            if (_map.GetCharacterById(characterId) != null)
            {
                _map.RemoveCharacter(characterId);
            }
        }

        private void OnLoaderCompleted(UrlLoader<GetCharacterStateResponse> loader)
        {
            var response = loader.Response;
            
            // An error response goes to the failure path, which also detaches both handlers from
            // the loader.
            if (response.HasError)
            {
                OnLoaderFailed(loader, response.error.message);
                return;
            }
            
            loader.Completed -= OnLoaderCompleted;
            loader.Failed -= OnLoaderFailed;

            // Exactly one state is expected for the single id requested; any other count throws.
            if (response.result.Count != 1)
            {
                throw new Exception($"Unexpected number of elements in array: {response.result.Count}");
            }
            
           var characterState = response.result[0];

            // A character already on the map ends its loading too, so a later leave removes it.
            if (_map.GetCharacterById(characterState.cid) != null)
            {
                _charactersLoading.Remove(characterState.cid);
                return;
            }
            
            // An id missing from the list means a leave arrived during the request, so the
            // character is not added.
            if (!_charactersLoading.Contains(characterState.cid))
            {
                return;
            }
            
            _charactersLoading.Remove(characterState.cid);
            
            // The enter handler already filters out the local player, so the code treats receiving
            // its own data here as an error.
            if (characterState.cid == _characterStateService.CharacterId)
            {
                throw new Exception("Unexpected own character data");
            }

            _characterStatsService.AddCharacter(characterState);
            
            // The character appears at the spawn point; sex 0 maps to Male and every other value
            // to Female.
            var characterViewModel = _characterViewModelViewModelModelFactory.Create<OthersPlayerCharacterViewModel>(
                new CharacterViewModelFactory.VisualizationData(
                    characterState.wear_items, 
                    characterState.body_items, 
                    _obstacleMap.SpawnPoint,
                    characterState.sex == 0 ? CharacterGender.Male : CharacterGender.Female),
                characterState.cid);
            _map.AddCharacter(characterViewModel);
        }
        
        /// <summary>
        /// Both handlers are detached so this loader calls the proxy no further; the error is only
        /// logged.
        /// </summary>
        private void OnLoaderFailed(UrlLoader<GetCharacterStateResponse> loader, string error)
        {
            loader.Completed -= OnLoaderCompleted;
            loader.Failed -= OnLoaderFailed;
            
            Debug.LogErrorFormat("Failed to load character data: {0}", error);
        }
    }
}
