/*
 * Shows one gift as a card with its amount, localized name and store sprite, and raises
 * OpenButtonClicked with its view model when the open button is pressed. SetViewModel must run
 * before any click, or the event carries null. The injected ImageManager is only filled when the
 * card is created through a Zenject container, as ShopView does.
 */
using System;
using Assets.Scripts.Services;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Shop
{
    public class GiftCardView : MonoBehaviour
    {
        [SerializeField] private Text _quantityText;
        [SerializeField] private UiTextLocalizerComponent _nameText;
        [SerializeField] private Image _image;
        [Inject] private ImageManager _imageManager;
        private GiftCardViewModel _viewModel;

        public void OnOpenButtonClicked()
        {
            OpenButtonClicked.Invoke(_viewModel);
        }

        public event Action<GiftCardViewModel> OpenButtonClicked = a => { };
        
        public void SetViewModel(GiftCardViewModel viewModel)
        {
            _viewModel = viewModel;
            
            _quantityText.text = _viewModel.GiftData.amount.ToString();
            
            _nameText.SetKey(_viewModel.GiftData.name_i18n_key);
            
            _image.sprite = _imageManager.GetSprite(ImageManager.SpriteType.StoreItems, _viewModel.GiftData.icon_name);
        }
    }
}
