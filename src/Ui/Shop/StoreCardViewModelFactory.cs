/*
 * Creates the card view model that matches a store item's type, hard currency or bundle. It then
 * injects the model through the container, so the model's [Inject] fields are filled before it is
 * returned.
 */
using System;
using Services.Network.Responses;
using UnityEngine;
using Zenject;

namespace Ui.Shop
{
	public class StoreCardViewModelFactory
	{
		[Inject]
		private DiContainer _container;

		public AStoreCardViewModel Create(GetStoreResponse.StoreItem storeItem, GetStoreResponse.StoreItem.ItemTypeEnum itemType)
		{
			AStoreCardViewModel viewModel;
			switch (itemType)
			{
				case GetStoreResponse.StoreItem.ItemTypeEnum.HardCurrency:
					viewModel = new StoreHardCardViewModel(storeItem);
					break;
				case GetStoreResponse.StoreItem.ItemTypeEnum.Bundle:
					viewModel = new StoreBundleCardViewModel(storeItem);
					break;
				// Any other item type throws, so only these two kinds of card can be created.
				default:
					throw new ArgumentOutOfRangeException("itemType", itemType, null);
			}

			_container.Inject(viewModel);

			return viewModel;
		}
	}
}
