/*
 * Unity component that renders one store card from an AStoreCardViewModel and forwards buy clicks
 * to it. SetViewModel stores the model and redraws at once, so it must be called before the card
 * is shown or clicked. Redraw sets the name, price, quantity, buy-button state, currency icon and
 * item icon. The currency icon is looked up by money type in a serialized list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Network.Responses;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Shop
{
	public class StoreCardView : MonoBehaviour
	{
		/// <summary>
		/// Inspector entry pairing a money type with its icon sprite.
		/// </summary>
		[Serializable]
		public class CurrencyImage
		{
			public Sprite CurrencySprite;
			public GetStoreResponse.StoreItem.MoneyTypeEnum MoneyType;
		}

		[SerializeField]
		private UiTextLocalizerComponent _nameTextLocalizerComponent;

		[SerializeField]
		private Image _image;

		[SerializeField]
		private UiTextLocalizerComponent _priceText;

		[SerializeField]
		private Text _quantityText;

		[SerializeField]
		private Image _currencyImage;

		[SerializeField]
		private ActiveInactiveButtonComponent _activeInactiveButtonComponent;

		/// <summary>
		/// Must contain an entry for every money type a non-free item can have, because the First
		/// lookup in Redraw throws when nothing matches.
		/// </summary>
		[SerializeField]
		private List<CurrencyImage> _currencyImages;

		[Inject]
		private Assets.Scripts.Services.ImageManager _imageManager;
		[Inject]
		protected Services.Localization.ILocalizationService LocalizationService;

		public AStoreCardViewModel ViewModel;

		public void SetViewModel(AStoreCardViewModel viewModel)
		{
			if (viewModel == null)
			{
				throw new ArgumentNullException("viewModel should be not null");
			}
			ViewModel = viewModel;
			Redraw();
		}

		private void Redraw()
		{
			_nameTextLocalizerComponent.SetKey(ViewModel.StoreItem.name_i18n_key);
			_priceText.OutputObjects = new object[] { ViewModel.PriceText };
			// Free items get the free-button key and the rest get the buy key; both receive the
			// price string as an output object.
			_priceText.SetKey(ViewModel.IsFree
				? "payments_shop_button_free"
				: "payments_shop_button_buy");


			// The free label switches to a fixed font size of 24.
			if (ViewModel.IsFree)
			{
				_priceText.gameObject.GetComponent<Text>().fontSize = 24;
			}

			// For example, an amount of 500 shows as x500.
			_quantityText.text = string.Format("x{0}", ViewModel.StoreItem.amount);

			_activeInactiveButtonComponent.Active = ViewModel.IsFree;
			// Free items and items with an Unknown money type hide the currency icon instead of
			// looking one up.
			if (ViewModel.IsFree
				|| ViewModel.StoreItem.MoneyType == GetStoreResponse.StoreItem.MoneyTypeEnum.Unknown)
			{
				_currencyImage.gameObject.SetActive(false);
			}
			else
			{
				_currencyImage
					.sprite = _currencyImages
					.First(it => it.MoneyType == ViewModel.StoreItem.MoneyType)
					.CurrencySprite;
			}
			_image.sprite = _imageManager.GetSprite(Assets.Scripts.Services.ImageManager.SpriteType.StoreItems, ViewModel.StoreItem.icon);
		}

		public void OnBuyButtonClick()
		{
			ViewModel.TryBuy();
		}
		
		/// <summary>
		/// Enables or disables the Button component found on the active/inactive button's object.
		/// </summary>
		public bool Interacable
		{
			get { return _activeInactiveButtonComponent.GetComponent<Button>().enabled; }
			set { _activeInactiveButtonComponent.GetComponent<Button>().enabled = value; }
		}

		public Transform ButtonTransform
		{
			get { return _activeInactiveButtonComponent.gameObject.transform; }
		}

		/// <summary>
		/// The card id is the store item's pid, so a view model must be set before this is read.
		/// </summary>
		public string Id {
			get { return ViewModel.StoreItem.pid; }
		}
	}
}
