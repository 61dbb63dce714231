/*
 * Turns multiplayer interaction events into four public events, each carrying an InteractionData
 * whose definition is looked up from the interaction type, and forwards replies and cancellations
 * to the network service. The constructor subscribes to the five multiplayer events and to the
 * main-scene-destroy signal. When that signal fires, all these subscriptions are dropped and no
 * further events are raised. Canceled and deleted requests both reach listeners as
 * RequestCanceled.
 */
using Services.Definitions;
using Services.Network;

namespace Services.CharactersInteractions
{
    public class InteractionsRequestsService
    {
        /// <summary>
        /// Snapshot of one interaction request as handed to listeners; the definition is resolved
        /// once, when the snapshot is built.
        /// </summary>
        public class InteractionData
        {
            public readonly InteractionDefinition InteractionDefinition;
            public readonly int Aid;
            public readonly int InitiatorId;
            public readonly int AcceptorId;

            public InteractionData(
                InteractionDefinition interactionDefinition,
                int aid,
                int initiatorId,
                int acceptorId)
            {
                InteractionDefinition = interactionDefinition;
                Aid = aid;
                InitiatorId = initiatorId;
                AcceptorId = acceptorId;
            }
        }

        private readonly DefinitionService _definitionService;
        private readonly MultiplayerService _multiplayerService;
        private readonly NetworkService _networkService;
        private readonly MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        public InteractionsRequestsService(
            MultiplayerService multiplayerService,
            NetworkService networkService,
            DefinitionService definitionService,
            MainSceneIsGoingToDestroySignal mainSceneIsGoingToDestroySignal)
        {
            _multiplayerService = multiplayerService;
            _networkService = networkService;
            _definitionService = definitionService;
            _mainSceneIsGoingToDestroySignal = mainSceneIsGoingToDestroySignal;
            Subscribe();
        }

        /// <summary>
        /// Each event starts with an empty delegate, so the handlers below can invoke it without a
        /// null check even when nobody listens.
        /// </summary>
        public event System.Action<InteractionData> RequestPending = delegate { };
        public event System.Action<InteractionData> RequestAccepted = delegate { };
        public event System.Action<InteractionData> RequestRejected = delegate { };
        public event System.Action<InteractionData> RequestCanceled = delegate { };

        /// <summary>
        /// Nothing is raised here; listeners learn the outcome only through the events fed by
        /// MultiplayerService.
        /// </summary>
        public void Reply(int aid, bool accept)
        {
            _networkService.ReplyInteraction(aid, accept);
        }

        public void Cancel(int aid)
        {
            _networkService.CancelInteractionRequest();
        }

        private void Subscribe()
        {
            // Unsubscribe also unlistens this signal, so the teardown handler is removed together
            // with the multiplayer handlers.
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);

            _multiplayerService.InteractionRequestCreated += OnInteractionRequestCreated;
            _multiplayerService.InteractionRequestRejected += OnInteractionRequestRejected;
            _multiplayerService.InteractionRequestAccepted += OnInteractionRequestAccepted;
            _multiplayerService.InteractionRequestCanceled += OnInteractionRequestCanceled;
            _multiplayerService.InteractionRequestDeleted += OnInteractionRequestDeleted;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);

            _multiplayerService.InteractionRequestCreated -= OnInteractionRequestCreated;
            _multiplayerService.InteractionRequestRejected -= OnInteractionRequestRejected;
            _multiplayerService.InteractionRequestAccepted -= OnInteractionRequestAccepted;
            _multiplayerService.InteractionRequestCanceled -= OnInteractionRequestCanceled;
            _multiplayerService.InteractionRequestDeleted -= OnInteractionRequestDeleted;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        /// <summary>
        /// A deleted request is reported exactly like a canceled one, with a freshly built
        /// snapshot.
        /// </summary>
        private void OnInteractionRequestDeleted(Services.Network.InteractionData interactionData)
        {
            RequestCanceled(CreateInteractionData(interactionData));
        }

        private void OnInteractionRequestCanceled(Services.Network.InteractionData interactionData)
        {
            RequestCanceled(CreateInteractionData(interactionData));
        }

        private void OnInteractionRequestAccepted(Services.Network.InteractionData interactionData)
        {
            RequestAccepted(CreateInteractionData(interactionData));
        }

        private void OnInteractionRequestRejected(Services.Network.InteractionData interactionData)
        {
            RequestRejected(CreateInteractionData(interactionData));
        }

        private void OnInteractionRequestCreated(Services.Network.InteractionData interactionData)
        {
            RequestPending(CreateInteractionData(interactionData));
        }

        /// <summary>
        /// Copies aid, initiator and acceptor as they are and swaps the raw interaction type for
        /// its definition from DefinitionService.
        /// </summary>
        private InteractionData CreateInteractionData(Services.Network.InteractionData interactionData)
        {
            return new InteractionData(_definitionService.GetInteractionDefinition(interactionData.InteractionType), interactionData.Aid,
                interactionData.InitiatorId, interactionData.AcceptorId);
        }
    }
}
