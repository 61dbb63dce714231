/*
 * Drives the bundle-opening screen from server bundle responses. The constructor hides the
 * manager's bundle opener and subscribes to the multiplayer service's BundleOpened event.
 * SetViewOptions pushes the first response through that same handler, so each response, first or
 * later, is stored and split into a BundleOpenedResult for the view. OpenNext asks the network
 * service to open another bundle, and the server event that follows repeats the cycle. Closing the
 * view unsubscribes and shows the bundle opener again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Network.Responses;
using Services;
using Services.Network;
using Services.Network.Responses.MultiplayerService;
using Ui.Base;

namespace Ui.Shop.BundleOpening
{
    public class BundleOpeningViewModel : AViewModel
    {
        private readonly BundleOpeningManager _bundleOpeningManager;
        private readonly MultiplayerService _multiplayerService;
        private readonly NetworkService _networkService;
        /// <summary>
        /// Holds the latest response. It stays null until SetViewOptions or a server event sets it,
        /// and the properties below read it without a null check.
        /// </summary>
        private BundleOpeningResponse _bundleOpeningResponse;
        private BundleOpeningViewOptions _viewOptions;

        public BundleOpeningViewModel(BundleOpeningManager bundleOpeningManager, MultiplayerService multiplayerService, NetworkService networkService)
        {
            _networkService = networkService;
            _multiplayerService = multiplayerService;
            _bundleOpeningManager = bundleOpeningManager;
            // Stays false while this screen is open; OnBeforeViewClosed sets it back to true.
            _bundleOpeningManager.ShowBundleOpener = false;
            _multiplayerService.BundleOpened += ServerEventsServiceOnBundleOpened;
        }

        /// <summary>
        /// Starts with an empty handler, so Invoke works even when nothing has subscribed.
        /// </summary>
        public event Action<BundleOpenedResult> BundleOpened = a => { };
        
        public bool MoreBundlesAvaliable => _bundleOpeningResponse.Bundles.Any(it => it.Amount > 0);
        
        /// <summary>
        /// Sums only positive amounts: bundles with amounts 2, 0 and 3 give 5.
        /// </summary>
        public int BundlesCount => _bundleOpeningResponse.Bundles.Where(it => it.Amount > 0).Sum(r => r.Amount);
        
        public bool IsGift => _bundleOpeningResponse.IsGift;

        protected override void OnBeforeViewClosed()
        {
            _multiplayerService.BundleOpened -= ServerEventsServiceOnBundleOpened;
            _bundleOpeningManager.ShowBundleOpener = true;
        }

        public void OpenNext()
        {
            if (_bundleOpeningResponse.Bundles.Any(bundleReceivedResponse =>
                    bundleReceivedResponse.Amount > 0) == false)
            {
                return;
            }

            var id = string.Empty;
            // Prefers another bundle of the kind just opened. With BundleOpened "x" and bundles
            // x:0, y:2, z:1, x is used up, so the last bundle still in stock, z, is chosen. Last
            // throws if no entry's BundleId equals BundleOpened.
            if (_bundleOpeningResponse.Bundles.Last(bundleReceivedResponse =>
                    bundleReceivedResponse.BundleId == _bundleOpeningResponse.BundleOpened).Amount > 0)
            {
                id = _bundleOpeningResponse.BundleOpened;
            }
            else
            {
                id = _bundleOpeningResponse.Bundles.Last(bundleReceivedResponse =>
                    bundleReceivedResponse.Amount > 0).BundleId;
            }

            _networkService.OpenBundle(id);
        }

        public void SetViewOptions(BundleOpeningViewOptions viewOptions)
        {
            _viewOptions = viewOptions;
            // Reuses the server-event handler, so the first response is stored and announced the
            // same way as later ones; the view must already be subscribed to BundleOpened to see
            // it.
            ServerEventsServiceOnBundleOpened(_viewOptions.BundleData);
        }
        
        private void ServerEventsServiceOnBundleOpened(BundleOpeningResponse bundleOpeningResponse)
        {
            _bundleOpeningResponse = bundleOpeningResponse;
            var convertedCards = bundleOpeningResponse.Converted;
            var items = bundleOpeningResponse.Items;
            
            // Sorts items by type. Interaction ids go to actions, and Card, Object and Subject
            // items go to Cards. Currency amounts go to one of three lists by id; a currency with
            // any other id, or an item of any other type, appears in none.
            BundleOpened.Invoke(new BundleOpenedResult
            {
                actions = items.Where(it => it.BundleItemType == BundleOpeningResponse.BundleItemType.Interaction)
                    .Select(it => it.Id).ToList(),
                ConvertedCards = convertedCards,
                Cards = items.Where(it => it.BundleItemType == BundleOpeningResponse.BundleItemType.Card
                                          || it.BundleItemType == BundleOpeningResponse.BundleItemType.Object
                                          || it.BundleItemType == BundleOpeningResponse.BundleItemType.Subject).ToList(),
                HardCurrencies = items.Where(it => it.BundleItemType == BundleOpeningResponse.BundleItemType.Currency && it.Id == "hard_currency").Select(x => x.Amount).ToList(),
                SoftCurrencies = items.Where(it => it.BundleItemType == BundleOpeningResponse.BundleItemType.Currency && it.Id == "soft_currency").Select(x => x.Amount).ToList(),
                RecycleCurrencies = items.Where(it => it.BundleItemType == BundleOpeningResponse.BundleItemType.Currency && it.Id == "recycles").Select(x => x.Amount).ToList()
            });
        }

        /// <summary>
        /// Holds the data for one opening; each currency list keeps one amount per matching item
        /// rather than a total.
        /// </summary>
        public class BundleOpenedResult
        {
            public List<string> actions;
            public List<BundleOpeningResponse.ConvertedItemData> ConvertedCards;
            public List<BundleOpeningResponse.ItemData> Cards;
            public List<int> SoftCurrencies;
            public List<int> HardCurrencies;
            public List<int> RecycleCurrencies;
        }
    }
}
