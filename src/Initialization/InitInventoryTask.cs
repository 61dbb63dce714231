/*
 * Initialization step that requests the character's inventory and the home location for the
 * current character, and initializes the item inventory service once both responses have arrived.
 * Each handler unsubscribes itself from its loader. A transport failure or an error response
 * becomes an InitializeErrorInfo and fails the task; otherwise the handler stores its result and
 * calls TryToComplete. The two stored results are the shared state that decides when completion
 * happens, so the order in which the requests return does not matter.
 */
using Newtonsoft.Json;
using Services;
using Services.Definitions;
using Services.Inventory;
using static Services.Inventory.InteriorItem;
using Services.Network;
using Services.Network.Responses;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitInventoryTask : InitializeTask
    {
        [Inject] ItemInventoryService _itemInventoryService;
        [Inject] DefinitionService _definitionService;
        [Inject] INetworkService _networkService;
        [Inject] Services.Location.LocationService _locationService;
        [Inject] CharacterStateService _characterStateService;
        [Inject] DiContainer _diContainer;

        /// <summary>
        /// Filled by the inventory response and null until then, which TryToComplete reads as not
        /// yet loaded.
        /// </summary>
        GetCharacterInventoryResponse.InventoryData _inventoryData;
        LocationData _locationData;

        /// <summary>
        /// Starts both requests back to back without waiting on either, attaching the handlers
        /// right after each loader is obtained.
        /// </summary>
        protected override void OnStart()
        {
            var inventoryLoader = _networkService.GetCharacterInventory();
            inventoryLoader.Completed += InventoryLoaderOnCompleted;
            inventoryLoader.Failed += InventoryLoaderOnFailed;

            // The requested location is the home location of the character whose state is loaded,
            // not a location chosen elsewhere.
            var locationLoader =
                _networkService.ShowLocation(new Services.Location.LocationSpecifier(_locationService.LocationsList.Home, _characterStateService.CharacterId));
            locationLoader.Completed += LocationLoaderOnCompleted;
            locationLoader.Failed += LocationLoaderOnFailed;
        }

        void LocationLoaderOnFailed(UrlLoader<VisitLocationResponse> urlLoader, string s)
        {
            urlLoader.Completed -= LocationLoaderOnCompleted;
            urlLoader.Failed -= LocationLoaderOnFailed;
            ErrorInfo = new InitializeErrorInfo(s);
            InvokeFailed();
        }

        void LocationLoaderOnCompleted(UrlLoader<VisitLocationResponse> urlLoader)
        {
            urlLoader.Completed -= LocationLoaderOnCompleted;
            urlLoader.Failed -= LocationLoaderOnFailed;
            // A completed request can still carry an error in its response body, and that is
            // treated the same as a transport failure.
            if (urlLoader.Response.HasError)
            {
                ErrorInfo = new InitializeErrorInfo(urlLoader.Response.error.ToString());
                InvokeFailed();
                return;
            }

            // The raw result is passed to the container as an extra constructor argument, so
            // LocationData is built with its other dependencies injected.
            _locationData = _diContainer.Instantiate<LocationData>(new[]
            {
                urlLoader.Response.result
            });
            TryToComplete();
        }

        void InventoryLoaderOnFailed(UrlLoader<GetCharacterInventoryResponse> urlLoader, string s)
        {
            urlLoader.Completed -= InventoryLoaderOnCompleted;
            urlLoader.Failed -= InventoryLoaderOnFailed;
            ErrorInfo = new InitializeErrorInfo(s);
            InvokeFailed();
        }

        void InventoryLoaderOnCompleted(UrlLoader<GetCharacterInventoryResponse> urlLoader)
        {
            urlLoader.Completed -= InventoryLoaderOnCompleted;
            urlLoader.Failed -= InventoryLoaderOnFailed;
            if (urlLoader.Response.HasError)
            {
                ErrorInfo = new InitializeErrorInfo(urlLoader.Response.error.ToString());
                InvokeFailed();
                return;
            }

            _inventoryData = urlLoader.Response.result;
            TryToComplete();
        }

        /// <summary>
        /// Runs after each successful response. The first call returns early because the other
        /// result is still null, and the second call initializes the inventory with both.
        /// </summary>
        void TryToComplete()
        {
            if (_inventoryData == null || _locationData == null)
            {
                return;
            }
            
            _itemInventoryService.Init(_inventoryData, _locationData);
            InvokeCompleted();
        }
    }
}
