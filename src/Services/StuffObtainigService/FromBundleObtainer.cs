/*
 * Sends the player to get an item from a bundle. Obtain opens the first available bundle, or the
 * shop's sets tab if none is available, then waits for either interface to close before raising
 * Processed. Canceled is never raised here.
 */
using System;
using System.Collections.Generic;
using Ui.Base;
using Ui.Chat;
using Ui.Shop;
using Zenject;

namespace Services.StuffObtainigService
{
	public class FromBundleObtainer : IObtainer
	{
		public ObtainerType ObtainerType { get { return ObtainerType.FromBundle; } }
		public IEnumerable<string> AdditionalButtonText { get; private set; }
		public string PressOneMoreTimeTextKey { get; set; }
		public event Action Processed = () => { };
		public event Action Canceled = () => { };

		private readonly BundleOpeningManager _bundleOpeningManager;
		private readonly Ui.UiManager _uiManager;
	    private readonly IObtainableItem _item;

		public FromBundleObtainer(BundleOpeningManager bundleOpeningManager, 
		                          Ui.UiManager uiManager,
		                          IObtainableItem item)
		{
			_uiManager = uiManager;
			_bundleOpeningManager = bundleOpeningManager;
            _item = item;
		}

		public void Obtain()
		{
			// Subscribed before the window opens so its closing cannot be missed.
			_uiManager.InterfaceClosed += UiManagerOnInterfaceClosed;
		    string bundleToOpenId = _bundleOpeningManager.FirstAvaliableBundle;
		    // A null id means no bundle is available to open.
		    if (bundleToOpenId == null)
		    {
		        _uiManager.ShowWindow<ShopView>(new ShopViewOptions(ShopType.Shop, OfferType.Sets));
		    }
		    else
		    {
		        _bundleOpeningManager.OpenBundle(bundleToOpenId);
		    }
		}

		private void UiManagerOnInterfaceClosed(string id)
		{
			// Closing any other interface is ignored and the subscription stays in place.
			if (id == "payments_shop" || id == "bundleopening")
			{
				// Unsubscribing before Processed makes one Obtain report at most once.
				Unsubscribe();
				Processed();
			}
		}	

		private void Unsubscribe()
		{
			_uiManager.InterfaceClosed -= UiManagerOnInterfaceClosed;
		}

		public class Factory : PlaceholderFactory<IObtainableItem, FromBundleObtainer>
		{
		}
	}
}
