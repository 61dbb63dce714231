/*
 * Draws one character-menu button from a MenuButtonViewModel that the nested Zenject factory
 * passes in. Injection stores the view model, copies its id onto the button element, subscribes to
 * the activity strategy and draws once. Redraw sets the label, starts loading the icon, applies
 * the active or inactive look and shows or hides the price and free-text blocks. Clicks go to the
 * view model, which picks a handler by its current activity, and OnDestroy removes both
 * subscriptions and destroys the strategies.
 */
using Services.Resource;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Ui.Base;
using Ui.Utils.FutureHandlers;

namespace Ui.CharacterMenu
{
	public class MenuButtonView : MonoBehaviour
	{
		/// <summary>
		/// The view model given to Create reaches OnPostInject as its injected argument.
		/// </summary>
		public class Factory : PlaceholderFactory<MenuButtonViewModel, MenuButtonView>
		{
		}

		[Inject] private ResourcesService _resourcesService;

		[SerializeField] private Ui.Utils.UiTextLocalizerComponent _text;
		[SerializeField] private Image _image;
		[SerializeField] private FutureSpriteHandler _futureSpriteHandler;
		[SerializeField] private Material _greyscaleMaterial;
		[SerializeField] private Transform _dotsPlaceholder;
		public Transform DotsPlaceholder => _dotsPlaceholder;

		[SerializeField] private RectTransform _softPriceTextContainer;
		[SerializeField] private Text _softPriceText;
		[SerializeField] private Image _softPriceIconImage;
		[SerializeField] private RectTransform _hardPriceTextContainer;
		[SerializeField] private Text _hardPriceText;
		[SerializeField] private Image _hardPriceIconImage;
		[SerializeField] private RectTransform _freeTextContainer;
		[SerializeField] private Text _freeText;
		[SerializeField] private UiElementButton _uiElementButton;
		private MenuButtonViewModel _viewModel;
		public string Id => _viewModel.Id;

		[Inject]
		private void OnPostInject(MenuButtonViewModel viewModel)
		{
			_viewModel = viewModel;
			_uiElementButton.Id = viewModel.Id;

			// Redraw applies the current activity itself; this subscription only keeps the look in
			// step with later changes.
			_viewModel.Active.Value.Changed += SetActivity;
			Redraw();
		}

		private void Redraw()
		{
			// A null or empty key hides the label, and nothing in this view shows it again.
			if (string.IsNullOrEmpty(_viewModel.NameKey))
			{
				_text.gameObject.SetActive(false);
			}
			else
			{
				_text.SetKey(_viewModel.NameKey);
			}

			// With no sprite name, no load is started and the image keeps its existing sprite.
			if (!string.IsNullOrEmpty(_viewModel.SpriteName))
			{
				// The name gets an extension, so "icon_chat" loads "icon_chat.png" from the
				// "interaction_menu" resources.
				_futureSpriteHandler.SetFuture(_resourcesService.Load<Sprite>("interaction_menu", _viewModel.SpriteName + ".png"));
			}

			SetActivity(_viewModel.Active.Value.Value);

			// A price appears only when it is set and above zero; null, zero or a negative value
			// hides its block.
			if (_viewModel.SoftPrice != null && _viewModel.SoftPrice > 0)
			{
				_softPriceTextContainer.gameObject.SetActive(true);
				_softPriceText.text = _viewModel.SoftPrice.Value.ToString();
			}
			else
			{
				_softPriceTextContainer.gameObject.SetActive(false);
			}

			if (_viewModel.HardPrice != null && _viewModel.HardPrice > 0)
			{
				_hardPriceTextContainer.gameObject.SetActive(true);
				_hardPriceText.text = _viewModel.HardPrice.Value.ToString();
			}
			else
			{
				_hardPriceTextContainer.gameObject.SetActive(false);
			}

			// Redraw runs once per view, so this handler is added once and OnDestroy removes it.
			if (_viewModel.FreeText != null)
			{
				_freeTextContainer.gameObject.SetActive(true);
				_freeText.text = _viewModel.FreeText.Value.Value;
				_viewModel.FreeText.Value.Changed += OnFreeTextChanged;
			}
			else
			{
				_freeTextContainer.gameObject.SetActive(false);
			}
		}

		private void SetActivity(bool value)
		{
			// Inactive buttons get half alpha and the greyscale material; active ones get full
			// alpha and a null material, which returns the image to its default.
			if (!value)
			{
				var color = _image.color;
				color.a = 0.5f;
				_image.color = color;
				_image.material = _greyscaleMaterial;
			}
			else
			{
				var color = _image.color;
				color.a = 1f;
				_image.color = color;
				_image.material = null;
			}
		}

		public void OnClick()
		{
			_viewModel.ClickHandle();
		}

		public void OnFreeTextChanged(string value)
		{
			_freeText.text = value;
		}

		private void OnDestroy()
		{
			if (_viewModel.Active != null)
			{
				_viewModel.Active.Value.Changed -= SetActivity;
				_viewModel.Active.Destroy();
			}

			if (_viewModel.FreeText != null)
			{
				_viewModel.FreeText.Value.Changed -= OnFreeTextChanged;
				_viewModel.FreeText.Destroy();
			}
		}
	}
}
