/*
 * Loads the player's own character during initialization, starting from the character state
 * already held in the shared init queue data. OnStart stores that state and creates two
 * network-backed futures, one for the inventory and one for owned static objects, whose
 * constructors send their requests immediately. Each successful future initializes a service and
 * sets its own flag: the character state service gets a stats model and view model, and the
 * owned-object service gets the object list. The task completes only once both flags are set, in
 * whichever order the responses arrive, while a cancellation of either future logs an error and
 * fails the task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Installers;
using Map.Objects.Characters;
using Services;
using Services.Definitions;
using Services.Inventory;
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using Services.Stats;
using Ui.LoadingUI_Welcome;
using UnityEngine;
using Utils;
using Utils.Network;
using Utils.Task;
using Zenject;
using GetCharacterInventoryResponse = Services.Network.Responses.GetCharacterInventoryResponse;
using GetMyCharacterStateResponse = Network.Responses.GetMyCharacterStateResponse;

namespace Initialization {
    public class InitMyCharacterTask : InitializeTask {
        [Inject ]  private DiContainer              _container;
        [Inject ]  private NetworkService           _networkService;
        [Inject ]  private CharacterStateService    _characterStateService;
        [Inject ]  private CharacterInitialDataReadySignal _characterInitialDataReadySignal;
        [Inject ]  private StaticObjectOwnService   _staticObjectOwnService;
        [Inject ]  private StatService              _stats;
        [Inject ]  private CharacterViewModelFactory    _characterViewModelViewModelModelFactory;
        [Inject ]  private ObjectsObtainingService  _objectsObtainingService;
        [Inject ]  private DefinitionService        _definitionService;

        [Inject]   private ZeroSceneInitQueueData _zeroSceneInitQueueData;

        /// <summary>
        /// Kept in fields so each handler can detach itself from the same instance it was attached
        /// to.
        /// </summary>
        private IFuture<ReadOnlyCollection<ClothBlueprint>> _inventoryFuture;
        private IFuture<ReadOnlyCollection<OwnedStaticObject>> _staticObjectOwnFuture;
        /// <summary>
        /// Set only by the two success handlers; TryComplete needs both, so completion happens when
        /// the second of the two responses arrives.
        /// </summary>
        private bool _inventoryDataReceived;
        private bool _staticOwnReceived;


        /// <summary>
        /// Assigned in OnStart from the init queue data and read later by GetInitialLocation and
        /// the inventory handler, so it is only meaningful after the task has started.
        /// </summary>
        public GetMyCharacterStateResponse.MyCharacterState CharacterState { get; private set; }

        
        
        protected override void OnStart() {
            InitCharacter(_zeroSceneInitQueueData.CharacterInitialState);
        }

        /// <summary>
        /// Builds the starting location from the stored state's location type and instance id; it
        /// depends on CharacterState, which is only assigned once OnStart has run.
        /// </summary>
        public LocationSpecifier GetInitialLocation() {
            return new LocationSpecifier(CharacterState.CharacterLocation.Type, CharacterState.CharacterLocation.InstanceId);
        }

        private void InitCharacter(GetMyCharacterStateResponse.MyCharacterState characterState) {
            // Any nonzero NameChanged counts as renamed: 0 gives false, while 1 or 2 both give
            // true.
            _characterStateService.Renamed = characterState.NameChanged != 0;
            CharacterState = characterState;

            // Constructing a future sends its request at once; the Completed and Cancelled
            // handlers are attached right after construction.
            _inventoryFuture = new InventoryItemLoadingFuture( _networkService, _definitionService);
            _inventoryFuture.Completed += InventoryFutureOnCompleted;
            _inventoryFuture.Cancelled += InventoryFutureOnCancelled;
            
            _staticObjectOwnFuture = new OwnedStaticObjectLoadingFuture(_networkService, _definitionService, _objectsObtainingService);
            _staticObjectOwnFuture.Completed += StaticObjectOwnFutureOnCompleted;
            _staticObjectOwnFuture.Cancelled += StaticObjectOwnFutureOnCancelled;
        }

        private void InventoryFutureOnCompleted(IFuture<ReadOnlyCollection<ClothBlueprint>> future) {
            _inventoryFuture.Completed -= InventoryFutureOnCompleted;
            _inventoryFuture.Cancelled -= InventoryFutureOnCancelled;

            var characterId = CharacterState.cid;
            // The DI container builds the stats model and injects its dependencies, passing
            // CharacterState as an extra constructor argument.
            var statsModel = _container.Instantiate<PlayerCharacterStatsModel>(new object[] { CharacterState });

            // The view model is built from the worn and body item lists, a zero grid position and
            // the gender taken from the stats model, so the stats model has to exist first.
            var viewModel = (MyPlayerCharacterViewModel)_characterViewModelViewModelModelFactory.Create<MyPlayerCharacterViewModel>(new CharacterViewModelFactory.VisualizationData(CharacterState.wear_items, CharacterState.body_items, Vector2Int.zero, statsModel.Gender), characterId);

                // Registers the character under its id together with the view model and stats
                // model built above.
                _characterStateService.InitCharacter(characterId, viewModel, statsModel);
   

            _inventoryDataReceived = true;
            TryComplete();
        }

        private void InventoryFutureOnCancelled(IFuture<ReadOnlyCollection<ClothBlueprint>> future) {
            _inventoryFuture.Completed -= InventoryFutureOnCompleted;
            _inventoryFuture.Cancelled -= InventoryFutureOnCancelled;

            // An inventory failure fails the whole task; there is no retry.
            Cancel("Failed to load inventory");
        }

        private void StaticObjectOwnFutureOnCompleted(IFuture<ReadOnlyCollection<OwnedStaticObject>> future) {
            _staticObjectOwnFuture.Completed -= StaticObjectOwnFutureOnCompleted;
            _staticObjectOwnFuture.Cancelled -= StaticObjectOwnFutureOnCancelled;

            // The future's read-only result is copied into a new list before being handed to the
            // owned-object service.
            _staticObjectOwnService.Init(_staticObjectOwnFuture.Result.ToList());
            _staticOwnReceived = true;
            TryComplete();
        }

        private void StaticObjectOwnFutureOnCancelled(IFuture<ReadOnlyCollection<OwnedStaticObject>> future) {
            _staticObjectOwnFuture.Completed -= StaticObjectOwnFutureOnCompleted;
            _staticObjectOwnFuture.Cancelled -= StaticObjectOwnFutureOnCancelled;

            Cancel("Failed to load owned objects");
        }

        /// <summary>
        /// Called after each success; the first call returns early because the other flag is still
        /// false.
        /// </summary>
        private void TryComplete() {
            if(!_inventoryDataReceived || !_staticOwnReceived) 
                return;

            InvokeCompleted();
        }

        /// <summary>
        /// Logs the message, stores it as ErrorInfo for whoever runs the task, then signals
        /// failure.
        /// </summary>
        private void Cancel(string message) {
            Debug.LogError(message);
            ErrorInfo = new InitializeErrorInfo(message);
            InvokeFailed();
        }

        /// <summary>
        /// Future for the owned static objects request. It turns each owned id and amount into an
        /// OwnedStaticObject carrying its definition, a per-type maximum and the definition's
        /// pattern ids, and records the per-type counts on the obtaining service.
        /// </summary>
        private sealed class OwnedStaticObjectLoadingFuture : IFuture<ReadOnlyCollection<OwnedStaticObject>> {
            private readonly DefinitionService _definitions;
            private readonly ObjectsObtainingService _objectsObtainingService;

            public OwnedStaticObjectLoadingFuture( NetworkService network, DefinitionService definitions, ObjectsObtainingService objectsObtainingService ) {
                _definitions = definitions;
                _objectsObtainingService = objectsObtainingService;

                var loader = network.GetOwnedStaticObjects();
                loader.Completed += OnOwnedStaticObjectLoaderCompleted;
                loader.Failed += OnOwnedStaticObjectLoaderFailed;
            }

           
            /// <summary>
            /// Starts with an empty delegate, so raising the event with no subscribers does not
            /// throw.
            /// </summary>
            public event Action<IFuture<ReadOnlyCollection<OwnedStaticObject>>> Completed = delegate { };

            public event Action<IFuture<ReadOnlyCollection<OwnedStaticObject>>> Cancelled = delegate { };

            public bool IsCompleted { get; private set; }
            public bool IsCancelled { get; private set; }
            public ReadOnlyCollection<OwnedStaticObject> Result { get; private set; }


            private void OnOwnedStaticObjectLoaderCompleted(UrlLoader<GetOwnedStaticObjectsResponse> loader) {
                var resp = loader.Response;

                // An error reported inside an otherwise delivered response goes through the
                // failure path, which detaches the handlers; on success they are detached just
                // below.
                if(resp.HasError) {
                    OnOwnedStaticObjectLoaderFailed(loader, resp.error.message);
                    return;
                }

                loader.Completed -= OnOwnedStaticObjectLoaderCompleted;
                loader.Failed -= OnOwnedStaticObjectLoaderFailed;

                var ownedStaticObjects = resp.result;
                var res = new List<OwnedStaticObject>();

                foreach(var oidAmount in ownedStaticObjects.objects) {
                    var oid = oidAmount.oid;
                    var def = _definitions.GetStaticObject(oid);
                    var amount = oidAmount.amount;
                    var maxAmount = 0;
                    // The maximum is the count of the first objects_type entry whose type matches
                    // the definition's type. For example, with an entry of type A and count 5, an
                    // object of type A gets maxAmount 5, while an object whose type has no entry
                    // keeps 0.
                    var staticObjectType = ownedStaticObjects.objects_type.FirstOrDefault(x => x.type == def.Type);

                    if( staticObjectType != null) {
                        maxAmount = staticObjectType.count;
                    }

                    var patterns = def.Patterns.Select(p => p.Id);
                    var ownedStaticObject = new OwnedStaticObject(def, maxAmount, amount, patterns);
                    res.Add(ownedStaticObject);
                }

                // Maps each type to its count and is set before Completed is raised, so listeners
                // already see it; two entries with the same type would make ToDictionary throw.
                _objectsObtainingService.ObjectsTypesCount =  ownedStaticObjects.objects_type.ToDictionary(objectType => objectType.type, objectType => objectType.count);
                Result = new ReadOnlyCollection<OwnedStaticObject>(res);
                IsCompleted = true;
                Completed(this);
            }

            private void OnOwnedStaticObjectLoaderFailed(UrlLoader<GetOwnedStaticObjectsResponse> loader, string error) {
                loader.Completed -= OnOwnedStaticObjectLoaderCompleted;
                loader.Failed -= OnOwnedStaticObjectLoaderFailed;

                Debug.LogErrorFormat("failed to load inventory: {0}", error);

                // Marks the future cancelled and raises Cancelled, which makes the owning task
                // fail.
                IsCancelled = true;
                Cancelled(this);
            }
        }

        /// <summary>
        /// Future for the character inventory request: each cloth id in the response becomes a
        /// ClothBlueprint built from that cloth's definition.
        /// </summary>
        private sealed class InventoryItemLoadingFuture : IFuture<ReadOnlyCollection<ClothBlueprint>> {
            private readonly DefinitionService _definitions;

            public InventoryItemLoadingFuture( NetworkService network, DefinitionService definitions) {
                _definitions = definitions;
                var loader = network.GetCharacterInventory();
                loader.Completed += OnLoaderCompleted;
                loader.Failed += OnLoaderFailed;
            }

            
            public event Action<IFuture<ReadOnlyCollection<ClothBlueprint>>> Completed = delegate { };

            public event Action<IFuture<ReadOnlyCollection<ClothBlueprint>>> Cancelled = delegate { };

            public bool IsCompleted { get; private set; }
            public bool IsCancelled { get; private set; }
            public ReadOnlyCollection<ClothBlueprint> Result { get; private set; }

            private void OnLoaderCompleted(UrlLoader<GetCharacterInventoryResponse> loader) {
                loader.Completed -= OnLoaderCompleted;
                loader.Failed -= OnLoaderFailed;

                var getInventoryResponse = loader.Response;

                // A response-level error takes the same path as a transport failure, logging it
                // and cancelling the future.
                if(getInventoryResponse.HasError) {
                    OnLoaderFailed(loader, getInventoryResponse.error.message);
                    return;
                }

                // Keeps the response order; for example, clothes with ids x and y give two
                // blueprints, x first, wrapped as a read-only collection.
                Result = getInventoryResponse.result.Clothes.Select(x => new ClothBlueprint(_definitions.GetCloth(x.Id))).ToList().AsReadOnly();
                IsCompleted = true;
                Completed(this);

            }

            private void OnLoaderFailed(UrlLoader<GetCharacterInventoryResponse> loader, string error) {
                loader.Completed -= OnLoaderCompleted;
                loader.Failed -= OnLoaderFailed;

                Debug.LogErrorFormat("failed to load inventory: {0}", error);

                IsCancelled = true;
                Cancelled(this);
            }
        }
    }
}
