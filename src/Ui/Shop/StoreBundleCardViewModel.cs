/*
 * Store card for a bundle priced in the game's hard currency. The price text is the item price
 * cast to int. Accepting the purchase asks the currency service to charge that amount, passing a
 * callback that sends the buy-bundle request with the item's pid and product type.
 */
using Services;
using Services.Network;
using Services.Network.Responses;
using Ui.YesNoDialog;
using UnityEngine;
using Zenject;

namespace Ui.Shop
{
	public class StoreBundleCardViewModel : AStoreCardViewModel
	{
		[Inject]
		private NetworkService _networkService;

		[Inject]
		private BuyForGameCurrencyService _buyForGameCurrencyService;

		public StoreBundleCardViewModel(GetStoreResponse.StoreItem storeItem)
			: base(storeItem)
		{

		}

		public override string PriceText
		{
			// The int cast truncates, so a price of 49.9 shows as 49.
			get { return ((int)StoreItem.price).ToString(); }
		}
		
		public override void OnPurchaseAccepted()
		{
			_buyForGameCurrencyService.BuyForHardCurrency((int)StoreItem.price,
				() =>
				{
					_networkService.BuyBundle(StoreItem.pid, StoreItem.product_type);
				},
				null);
		}

		/// <summary>
		/// Localization keys for the bundle confirmation dialog; the fourth key is empty.
		/// </summary>
		public override YesNoDialogViewOptions.KeySet KeySet
		{
			get
			{
				return new YesNoDialogViewOptions.KeySet(
					"dialog_title_bundle",
					"dialog_description_bundle",
					"dialog_button_bundle_ok",
					string.Empty);
			}
		}
	}
}
