/*
 * Buys an item with in-game resources: Obtain asks BuyForGameCurrencyService to spend the item's
 * price. Only if that succeeds does it report the single item to the server through
 * BuyItemsForResources and raise Processed; a cancel raises Canceled instead.
 */
using System;
using System.Collections.Generic;
using Services.Network;
using Ui.Events;
using Zenject;

namespace Services.StuffObtainigService
{
	public class BuyForResourcesObtainer : IObtainer
	{
		public ObtainerType ObtainerType { get { return ObtainerType.BuyForResources; } }
		public IEnumerable<string> AdditionalButtonText { get; private set; }
		public string PressOneMoreTimeTextKey { get; set; }
		public event Action Processed = () => { };
		public event Action Canceled = () => { };

		private readonly IObtainableItem _item;

		private readonly BuyForGameCurrencyService _buyForGameCurrencyService;
        private readonly INetworkService            _networkService;

		public BuyForResourcesObtainer(BuyForGameCurrencyService buyForGameCurrencyService, 
		                               INetworkService networkService, 
		                               IObtainableItem item)
		{
			_networkService = networkService;
			_buyForGameCurrencyService = buyForGameCurrencyService;
			_item = item;
			// The button shows one extra text line, the item's price as a string.
			AdditionalButtonText = new List<string> {_item.Price.ToString()};
		}

		public void Obtain()
		{
			_buyForGameCurrencyService.BuyForResoucesCurrency(_item.Price, () => { _networkService.BuyItemsForResources(new IObtainableItem[] {_item}); Processed(); }, () => { Canceled(); });
		}

		/// <summary>
		/// Zenject factory: the item is supplied at creation, and the two services are injected.
		/// </summary>
		public class Factory : PlaceholderFactory<IObtainableItem, BuyForResourcesObtainer>
		{
		}
	}
}
