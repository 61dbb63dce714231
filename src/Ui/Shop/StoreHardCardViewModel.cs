/*
 * Store card for a hard-currency pack sold through StoreService. Both the displayed price and the
 * purchase depend on that service being available.
 */
using Services.Network.Responses;
using Services.Store;
using UnityEngine;
using Ui.YesNoDialog;
using Zenject;

namespace Ui.Shop
{
	public class StoreHardCardViewModel : AStoreCardViewModel
	{
		[Inject]
		private StoreService _storeService;

		public StoreHardCardViewModel(GetStoreResponse.StoreItem storeItem)
			: base(storeItem)
		{

		}
		
		/// <summary>
		/// The price is the localized price of the store product whose id matches the item's pid;
		/// while the service is unavailable it shows N/A.
		/// </summary>
		public override string PriceText
		{
			get {
				return _storeService.Available
					? _storeService.Products.WithStoreSpecificID(StoreItem.pid).metadata.localizedPriceString
					: "N/A";
			}
		}

		[Inject]
		private Mainscreen.ContextMessageManager _contextMessageManager;
		
		public override YesNoDialogViewOptions.KeySet KeySet
		{
			get {
                return new YesNoDialogViewOptions.KeySet(
					"dialog_title_hard",
					"dialog_description_hard",
					"dialog_button_hard_ok",
					string.Empty);
			}
		}

		/// <summary>
		/// While the service is unavailable, a neutral message is shown and no purchase starts.
		/// </summary>
		public override void OnPurchaseAccepted()
		{
			if (!_storeService.Available)
			{
				_contextMessageManager.ShowNeutral("Store init failed");
				return;
			}
			_storeService.Purchase(StoreItem.pid);
		}
	}
}
