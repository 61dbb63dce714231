/*
 * Turns interaction events from the multiplayer service into this service's own InteractionData
 * and re-raises them as created, expired, rejected or started events. The InteractionData it
 * passes on carries the resolved InteractionDefinition in place of a raw interaction type.
 * Subscriptions are made in the constructor and dropped when the main-scene-destroy signal fires,
 * after which nothing more is forwarded. Single interactions are started as soon as they arrive,
 * while pair interactions are only announced and wait for a caller to pass them to Start.
 */
using Services.Network;
using System;

namespace Services.CharactersInteractions
{
    public class InteractionsHandlingService
    {
        /// <summary>
        /// Immutable data handed to subscribers; inside this class it is built only by
        /// GetInteractionData, with the ids copied unchanged from the network data.
        /// </summary>
        public class InteractionData
        {
            public readonly InteractionDefinition InteractionDefinition;
            public readonly int InitiatorId;
            public readonly int AcceptorId;
            public readonly int Aid;

            public InteractionData
            (
                InteractionDefinition interactionDefinition,
                int initiatorId,
                int acceptorId,
                int aid
            )
            {
                InteractionDefinition = interactionDefinition;
                InitiatorId = initiatorId;
                AcceptorId = acceptorId;
                Aid = aid;
            }
        }

        private readonly Network.MultiplayerService _multiplayerService;

        private readonly Definitions.DefinitionService _definitionService;

        private readonly NetworkService _networkService;

        private readonly MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        public InteractionsHandlingService
        (
            Network.MultiplayerService multiplayerService,
            Definitions.DefinitionService definitionService,
            NetworkService networkService,
            MainSceneIsGoingToDestroySignal mainSceneIsGoingToDestroySignal
        )
        {
            _multiplayerService = multiplayerService;
            _definitionService = definitionService;
            _networkService = networkService;
            _mainSceneIsGoingToDestroySignal = mainSceneIsGoingToDestroySignal;

            Subscribe();
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<InteractionData> InteractionCreated = a => { };

        public event Action<InteractionData> InteractionExpired = a => { };

        public event Action<InteractionData> InteractionRejected = a => { };

        public event Action<InteractionData> InteractionStarted = a => { };

        /// <summary>
        /// Pair interactions reach subscribers only through InteractionCreated, so starting one
        /// goes through here; single ones are already started in OnSingleInteractionCreated.
        /// </summary>
        public void Start(InteractionData interactionData)
        {
            _networkService.StartInteracting(interactionData.Aid);
            InteractionStarted(interactionData);
        }

        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.SingleInteractionCreated += OnSingleInteractionCreated;
            _multiplayerService.PairInteractionCreated += PairInteractionCreated;
            _multiplayerService.PairInteractionDeleted += PairInteractionDeleted;
            _multiplayerService.InteractionRequestRejected += OnInteractionRequestRejected;
        }

        /// <summary>
        /// Mirrors Subscribe; each handler removed here must be the same method added there,
        /// otherwise the multiplayer service keeps calling into this instance.
        /// </summary>
        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.SingleInteractionCreated -= OnSingleInteractionCreated;
            _multiplayerService.PairInteractionCreated -= PairInteractionCreated;
            _multiplayerService.PairInteractionDeleted -= PairInteractionDeleted;
            _multiplayerService.InteractionRequestRejected -= OnInteractionRequestRejected;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        private void OnInteractionRequestRejected(Network.InteractionData interactionData)
        {
            InteractionRejected(GetInteractionData(interactionData));
        }

        private void PairInteractionDeleted(Network.InteractionData interactionData)
        {
            InteractionExpired(GetInteractionData(interactionData));
        }

        private void PairInteractionCreated(Network.InteractionData interactionData)
        {
            InteractionCreated(GetInteractionData(interactionData));
        }

        /// <summary>
        /// A single interaction is started on the server and reported as started in one step,
        /// without first raising InteractionCreated.
        /// </summary>
        private void OnSingleInteractionCreated(Network.InteractionData interactionData)
        {
            _networkService.StartInteracting(interactionData.Aid);
            InteractionStarted(GetInteractionData(interactionData));
        }

        /// <summary>
        /// Looks up the definition by the network interaction type; the other three fields are
        /// copied as they are.
        /// </summary>
        private InteractionData GetInteractionData(Network.InteractionData interactionData) => new InteractionData
        (
            _definitionService.GetInteractionDefinition(interactionData.InteractionType),
            interactionData.InitiatorId,
            interactionData.AcceptorId,
            interactionData.Aid
        );
    }
}
