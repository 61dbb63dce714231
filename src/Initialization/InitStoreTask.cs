/*
 * Fetches the store catalogue from the server and registers each real-money item with Unity IAP as
 * a consumable. It then gives the gift list to the bundle opening manager and initialises Unity
 * Purchasing with a StoreListener. The store service is set up only when purchasing initialisation
 * succeeds. A purchasing failure is logged but still completes the task, so only a failed or
 * erroneous catalogue request fails it.
 */
using System.Linq;
using Services;
using Services.Network;
using Services.Network.Responses;
using Services.Payment;
using Services.Store;
using UnityEngine;
using UnityEngine.Purchasing;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    class InitStoreTask : InitializeTask
    {
        [Inject] private BundleOpeningManager _bundleOpeningManager;
        [Inject] private StoreService _storeService;
        [Inject] private NetworkService _networkService;
        
        StoreListener _listener;
        /// <summary>
        /// Kept in a field because both handlers unsubscribe through it rather than through their
        /// loader argument.
        /// </summary>
        UrlLoader<GetStoreResponse> _getStoreReques;

        protected override void OnStart()
        {
            _getStoreReques = _networkService.GetStore();
            _getStoreReques.Completed += StoreReceived;
            _getStoreReques.Failed += GetStoreRequesOnFailed;
        }

        private void GetStoreRequesOnFailed(UrlLoader<GetStoreResponse> urlLoader, string s)
        {
            _getStoreReques.Completed -= StoreReceived;
            _getStoreReques.Failed -= GetStoreRequesOnFailed;
            Debug.LogErrorFormat("Failed to get store {0}", s);
            InvokeFailed();
        }

        private void StoreReceived(UrlLoader<GetStoreResponse> urlLoader)
        {
            _getStoreReques.Completed -= StoreReceived;
            _getStoreReques.Failed -= GetStoreRequesOnFailed;

            if (urlLoader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to get store {0}", urlLoader.Response.error.message);
                ErrorInfo = new InitializeErrorInfo("InitStoreTask is Canceled");
                InvokeFailed();
                return;
            }
            
            // Bundles and money packs are merged so that one filter picks the real-money entries
            // from both. A real-money bundle and a real-money currency pack both become products,
            // while items of other money types are left out.
            var items = new System.Collections.Generic.List<GetStoreResponse.StoreItem>();
            items.AddRange(urlLoader.Response.result.bundles);
            items.AddRange(urlLoader.Response.result.money);
            var configuration = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var it in items.Where(it => it.MoneyType == GetStoreResponse.StoreItem.MoneyTypeEnum.Real))
                configuration.AddProduct(it.pid, ProductType.Consumable);
            
            _bundleOpeningManager.Init(urlLoader.Response.result.gifts);
            _listener = new StoreListener();
            _listener.InitCompleted += OnStoreInitCompleted;
            _listener.InitFailed += OnStoreInitFailed;
            // Initialisation reports back through the listener events wired just above, which is
            // why they are attached before this call.
            UnityPurchasing.Initialize(_listener, configuration);
        }

        void OnStoreInitCompleted(IStoreController storeController)
        {
            _storeService.Init(_listener, storeController);
            Debug.Log("Store init completed");
            InvokeCompleted();
        }

        void OnStoreInitFailed(InitializationFailureReason reason)
        {
            Debug.LogError(string.Format("Store init failed: {0}", reason));
            // Completing here lets initialisation go on without purchasing, and the store service
            // is then never given a controller.
            InvokeCompleted();
        }
    }
}
