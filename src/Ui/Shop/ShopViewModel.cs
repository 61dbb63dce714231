/*
 * Drives the shop window. After injection it subscribes to the multiplayer service's bundle events
 * and the viewed-gift-cards counter, and logs a store-opened event. GetBundles requests the store
 * from the network service; a successful response is turned into card view models through the
 * factory, plus gift card view models, and published through StoreDataLoaded. Every bundle opened
 * or received triggers a fresh store request, so listeners get reloaded data. Closing the view
 * unsubscribes those handlers, zeroes the unviewed gift count when the gifts tab is selected, and
 * runs the options' close action if one was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services;
using Services.Network;
using Services.Network.Responses;
using Services.Social.Facebook;
using UnityEngine;
using Ui.Base;
using Ui.YesNoDialog;
using Utils.Network;
using Zenject;

namespace Ui.Shop
{
	public class ShopViewModel : AViewModel
	{
		/// <summary>
		/// Payload of StoreDataLoaded: bundle and hard-currency cards share one list, and gift
		/// cards are kept in a separate list.
		/// </summary>
		public class StoreData
		{
			public List<AStoreCardViewModel> StoreItems;
			public List<GiftCardViewModel> Gifts;
		}

		/// <summary>
		/// Forwards the unviewed gift-card count; the no-op default lets it be raised with no
		/// subscribers.
		/// </summary>
		public event Action<int> ShopNotificationsCountChanged = _ => { };

		/// <summary>
		/// Filters applied to each bundle's pid. The list is built empty on every read, and All
		/// over an empty sequence is true, so every bundle passes.
		/// </summary>
		private IEnumerable<Func<string, bool>> _avalibilityConditions
		{
			get
			{
				List<Func<string, bool>> avalibilityConditions = new List<Func<string, bool>>();

				return avalibilityConditions;
			}
		}

		/// <summary>
		/// Raised once per successful store response; the empty delegate means raising it needs no
		/// null check.
		/// </summary>
		public event Action<StoreData> StoreDataLoaded = delegate { };

		[Inject]
		private NetworkService _networkService;

		[Inject]
		private MultiplayerService _multiplayerService;

		[Inject]
		private StoreCardViewModelFactory _storeCardViewModelFactory;

		[Inject]
		private FacebookService _facebookService;

		[Inject]
		private ViewedGiftCardsService _viewedGiftCardsService;
		
		public ShopType SelectedShopType { get; set; }
		public int UnViewedGiftCardsCount => _viewedGiftCardsService.Value;

		private ShopViewOptions _viewOptions;

		private UrlLoader<GetStoreResponse> _storeRequest;
		
		protected override void OnPostInject()
		{
			_multiplayerService.BundleOpened += OnBundleOpened;
			_multiplayerService.BundleReceived += OnBundleReceived;
			_viewedGiftCardsService.UnviewedGiftCardsCountChanged += OnUnviewedGiftCardsCountChanged;

			_facebookService.LogSimpleEvent("storeWindowOpened");
		}

		private void OnUnviewedGiftCardsCountChanged(int count)
		{
			ShopNotificationsCountChanged(count);
		}

		private void OnBundleReceived(Services.Network.Responses.MultiplayerService.BundleReceivedResponse bundleReceivedResponse)
		{
			GetBundles();
		}
		
		/// <summary>
		/// Null options fall back to the currency tab; otherwise the tab is taken from the options.
		/// </summary>
		public void SetViewOptions(ShopViewOptions viewOptions)
		{
			_viewOptions = viewOptions;
			SelectedShopType = _viewOptions == null
				? ShopType.Currency
				: _viewOptions.ShopType;
		}

		/// <summary>
		/// Any offer type other than Bucks maps to Sets. This reads _viewOptions, so SetViewOptions
		/// must first have been given non-null options.
		/// </summary>
		public OfferType GetSelector()
		{
			return _viewOptions.OfferType == OfferType.Bucks
				? OfferType.Bucks
				: OfferType.Sets;
		}

		private void OnBundleOpened(Network.Responses.BundleOpeningResponse bundleOpeningResponseData)
		{
			GetBundles();
		}

		/// <summary>
		/// Each call starts a new request and replaces _storeRequest; results arrive later through
		/// the two handlers below.
		/// </summary>
		public void GetBundles()
		{
			_storeRequest = _networkService.GetStore();
			_storeRequest.Completed += StroreRequestOnCompleted;
			_storeRequest.Failed += StoreRequestOnFailed;
		}

		private void StoreRequestOnFailed(UrlLoader<GetStoreResponse> urlLoader, string s)
		{
			Debug.LogErrorFormat("Failed to get store: {0}", s);
		}

		/// <summary>
		/// An error response is only logged and no event fires. Otherwise bundles come first in
		/// StoreItems, followed by money items; for example, 2 bundles and 3 money packs give a
		/// list of 5, with the bundles at indexes 0 and 1.
		/// </summary>
		private void StroreRequestOnCompleted(UrlLoader<GetStoreResponse> urlLoader)
		{
			if (urlLoader.Response.HasError)
			{
				Debug.LogErrorFormat("Failed to get store: {0}",
					urlLoader.Response.error.message);
				return;
			}

			var starItemViewModels = urlLoader.Response.result.money
				.Select(it =>
				{
					return _storeCardViewModelFactory.Create(it, GetStoreResponse.StoreItem.ItemTypeEnum.HardCurrency);
				});

			var bundleItemViewModels = urlLoader.Response.result.bundles
				.Where(i => _avalibilityConditions.All(j => j(i.pid)))
				.Select(it =>
				{
					return _storeCardViewModelFactory.Create(it, GetStoreResponse.StoreItem.ItemTypeEnum.Bundle);
				});

			var storeData = new StoreData
			{
				StoreItems = bundleItemViewModels.Concat(starItemViewModels).ToList(), 
				Gifts = urlLoader.Response.result.gifts.Select(it =>
				{
					return new GiftCardViewModel(it);
				}).ToList()
			};

			StoreDataLoaded(storeData);
		}
		
		/// <summary>
		/// Removes the handlers added in OnPostInject, so later bundle or gift-count events no
		/// longer reach this view model.
		/// </summary>
		protected override void OnBeforeViewClosed()
		{
			if (SelectedShopType == ShopType.Gifts)
			{
				_viewedGiftCardsService.UpdateUnviewedGiftCardsCount(0);
			}

			_multiplayerService.BundleOpened -= OnBundleOpened;
			_multiplayerService.BundleReceived -= OnBundleReceived;
			_viewedGiftCardsService.UnviewedGiftCardsCountChanged -= OnUnviewedGiftCardsCountChanged;

			if (_viewOptions != null
				&& _viewOptions.CloseAction != null)
			{
				_viewOptions.CloseAction();
			}
		}

		/// <summary>
		/// Only sends the open request; this method does not reload the store itself.
		/// </summary>
		public void OpenBundle(string bundleId)
		{
			_networkService.OpenBundle(bundleId);
		}
	}
}
