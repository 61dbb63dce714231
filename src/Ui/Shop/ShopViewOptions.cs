/*
 * Options handed to the shop view: the tab to show, the offer type, and an optional callback that
 * the view model runs when the view closes.
 */
using System;
using Ui.Base;
using UnityEngine;

namespace Ui.Shop
{
	public sealed class ShopViewOptions : IViewOptions
	{
		public ShopType ShopType;
		public readonly OfferType OfferType;
		public readonly Action CloseAction;

		public ShopViewOptions(ShopType shopType, OfferType offerType, Action closeAction = null)
		{
			ShopType = shopType;
			OfferType = offerType;
			CloseAction = closeAction;
		}

		/// <summary>
		/// With this overload, OfferType keeps its enum default value.
		/// </summary>
		public ShopViewOptions(ShopType shopType, Action closeAction = null)
		{
			ShopType = shopType;
			CloseAction = closeAction;
		}
	}
}
