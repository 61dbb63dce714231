/*
 * Base view model for a store card. It handles the purchase flow that subclasses share, while each
 * subclass supplies the price text, the dialog's key set and the action to run once the purchase
 * is accepted. A free item goes straight to that action. A priced item first shows a yes/no
 * dialog, and the action runs only on yes. Both paths set the bundle opening manager to instant
 * opening before calling the action.
 */
using Common;
using Services;
using Services.Dialogs;
using Services.Localization;
using Services.Network.Responses;
using static Services.Network.Responses.GetStoreResponse;
using Services.Store;
using Ui.Base;
using Ui.Mainscreen;
using Ui.Shop.BundleOpening;
using Ui.YesNoDialog;
using UnityEngine;
using Zenject;

namespace Ui.Shop
{
    public abstract class AStoreCardViewModel : AViewModel
    {
        [Inject]
        private UiManager _uiManager;

        [Inject]
        private ILocalizationService _localizationService;

        [Inject]
        private readonly ResourceProvider _resourceProvider;

        [Inject]
        private BuyForGameCurrencyService _buyForGameCurrencyService;

        [Inject]
        private StoreService _storeService;

        [Inject]
        private ContextMessageManager _contextMessageManager;

        [Inject]
        private Assets.Scripts.Services.ImageManager _imageManager;

        [Inject]
        private BundleOpeningManager _bundleOpeningManager;

        public abstract string PriceText { get; }

        public abstract YesNoDialogViewOptions.KeySet KeySet { get; }

        public abstract void OnPurchaseAccepted();

        protected AStoreCardViewModel(StoreItem storeItem)
        {
            StoreItem = storeItem;
        }

        public StoreItem StoreItem { get; private set; }

        /// <summary>
        /// Any price at or below zero counts as free, so a price of 0 or -5 skips the confirmation
        /// dialog.
        /// </summary>
        public bool IsFree => StoreItem.price <= 0;

        public void TryBuy()
        {
            if (IsFree)
            {
                // The instant-opening flag is set before OnPurchaseAccepted so that the subclass's
                // purchase handling runs with it already set.
                _bundleOpeningManager.InstantBundleOpening = true;
                OnPurchaseAccepted();
                return;
            }

            // The first argument array carries the translated item name and the subclass's
            // PriceText, and the second carries the raw price. The dialog also shows the item's
            // store icon and the bucks icon.
            _uiManager.ShowWindow<YesNoDialogView>(new YesNoDialogViewOptions(
                KeySet,
                yesButtonPressed =>
                {
                    // Declining or closing with no does nothing, so no flag is set and no purchase
                    // runs.
                    if (yesButtonPressed)
                    {
                        _bundleOpeningManager.InstantBundleOpening = true;
                        OnPurchaseAccepted();
                    }
                },
                new object[] { _localizationService.Translate(StoreItem.name_i18n_key), PriceText },
                new object[] { StoreItem.price },
                null,
                ButtonColor.Green,
                ButtonColor.Red,
                _imageManager.GetSprite(Assets.Scripts.Services.ImageManager.SpriteType.StoreItems,
                    StoreItem.icon),
                _resourceProvider.BucksIcon, null, YesNoDialogViewOptions.WindowMode.Dialog));
        }

        protected override void OnBeforeViewClosed()
        {
        }
    }
}
