/*
 * Tracks which interaction definitions the local player may use and sends the player's chosen
 * interaction to the network service. The available list is seeded through Init and grows whenever
 * the multiplayer service reports received interactions. Uninit clears it on reinitialisation.
 * IsAvaliableHereAndNow filters a definition against the current location and any running event,
 * and PerformAction picks the network call that matches whether there is a target and whether the
 * interaction needs acceptance. Network subscriptions last until the main-scene-destroy signal
 * fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Initialization;
using Services.Definitions;
using Services.Events;
using Services.Location;
using Services.Network;
using Services.Network.Responses.MultiplayerService;
using Utils;

namespace Services.CharactersInteractions
{
    public class InteractionsInitiationService : AReinitableService<InitInteractionInitiationServiceTask>
    {
        /// <summary>
        /// Holds definitions, not ids; filled only by AddInteractions and emptied only by Uninit.
        /// </summary>
        private readonly List<InteractionDefinition> _avaliableInteractions = new List<InteractionDefinition>();

        public EventMapper<string, string> InteractionReceivedEventMapper;

        private readonly NetworkService _networkService;

        private readonly DefinitionService _definitionService;

        private readonly LocationService _locationService;

        private readonly EventManager _eventManager;

        private readonly MultiplayerService _multiplayerService;

        private readonly MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        public InteractionsInitiationService
        (
            DefinitionService definitionService,
            LocationService locationService,
            EventManager eventManager,
            NetworkService networkService,
            MultiplayerService multiplayerService,
            MainSceneIsGoingToDestroySignal mainSceneIsGoingToDestroySignal
        )
        {
            _multiplayerService = multiplayerService;
            _mainSceneIsGoingToDestroySignal = mainSceneIsGoingToDestroySignal;
            _networkService = networkService;
            _definitionService = definitionService;
            _locationService = locationService;
            _eventManager = eventManager;

            // Field initializers run before the constructor body, so InteractionReceived already
            // holds its empty handler when it is passed by ref here.
            InteractionReceivedEventMapper = new EventMapper<string, string>(ref InteractionReceived, id => id);

            Subscribe();
        }

        public event Action<string> InteractionReceived = a => { };

        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.InteractionsReceived += OnInteractionsReceived;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.InteractionsReceived -= OnInteractionsReceived;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        public void Init(List<string> avaliableInteactionsIds)
        {
            AddInteractions(avaliableInteactionsIds);
        }

        /// <summary>
        /// Raises InteractionReceived for every id before the ids are added, so handlers that read
        /// AvaliableInteractions at that moment do not yet see the new definitions.
        /// </summary>
        private void OnInteractionsReceived(InterationsReceivedResponse interationsReceivedResponse)
        {
            interationsReceivedResponse.InterationIds.ForEach(it => InteractionReceived(it.Id));
            AddInteractions(interationsReceivedResponse.InterationIds.Select(it => it.Id));
        }

        /// <summary>
        /// Keeps the order of DefinitionService.InteractionDefinitions, not the order of the ids;
        /// ids with no matching definition are skipped, and nothing already in the list is checked
        /// or removed before appending.
        /// </summary>
        private void AddInteractions(IEnumerable<string> interactionIds)
        {
            _avaliableInteractions.AddRange
            (
                _definitionService.InteractionDefinitions
                    .Where(it => interactionIds.Contains(it.Id))
            );
        }

        protected override void Uninit()
        {
            _avaliableInteractions.Clear();
        }

        public IEnumerable<InteractionDefinition> AvaliableInteractions => _avaliableInteractions;

        /// <summary>
        /// Returns true with an empty reason unless a configured restriction excludes the current
        /// context; a null or empty location or event list means no restriction of that kind.
        /// Example: locations {A, B} while the current location is C gives false with the location
        /// reason, while an empty location list lets C pass.
        /// </summary>
        public bool IsAvaliableHereAndNow(InteractionDefinition interactionDefinition, out string reason)
        {
            if (interactionDefinition.AvailabilityConditions == null)
            {
                reason = string.Empty;
                return true;
            }

            if
            (
                interactionDefinition.AvailabilityConditions.AvaliableInLocations != null
                    && interactionDefinition.AvailabilityConditions.AvaliableInLocations.Count > 0
                    && !interactionDefinition.AvailabilityConditions.AvaliableInLocations
                        .Contains(_locationService.CurrentLocationSpecifier.Type)
            )
            {
                reason = "недоступно в данной локации (ъ)";
                return false;
            }

            // The event restriction applies only while an event is running; outside events it is
            // ignored even if event types are listed.
            if
            (
                _eventManager.InEvent
                    && interactionDefinition.AvailabilityConditions.AvaliableInEventTypes != null
                    && interactionDefinition.AvailabilityConditions.AvaliableInEventTypes.Count > 0
                    && !interactionDefinition.AvailabilityConditions.AvaliableInEventTypes
                        .Contains(_eventManager.CurrentEvent.type)
            )
            {
                reason = "недоступно в данном событии(ъ)";
                return false;
            }

            reason = string.Empty;
            return true;
        }

        public void PerformAction(InteractionDefinition interactionDefinition)
        {
            _networkService.MakeSingleUnaccepable(interactionDefinition.Id);
        }

        /// <summary>
        /// The definition's NeedsAccept flag decides between PairInteractionRequest and
        /// MakePairUnaccepable for a targeted interaction; the overload without a target never
        /// checks it.
        /// </summary>
        public void PerformAction(InteractionDefinition interactionDefinition, int targetCharacterId)
        {
            if (interactionDefinition.NeedsAccept)
            {
                _networkService.PairInteractionRequest(interactionDefinition.Id, targetCharacterId);
            }
            else
            {
                _networkService.MakePairUnaccepable(interactionDefinition.Id, targetCharacterId);
            }
        }
    }
}
