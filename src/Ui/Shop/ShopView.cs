/*
 * Shop window with two tabs, store offers and gifts, backed by ShopViewModel. When the view model
 * is ready, the view subscribes to it and to both selectors, then selects the tab button for the
 * current shop type. Tab changes ask the view model for bundles, and each StoreDataLoaded rebuilds
 * the card views for the active tab before Redraw switches the panels. Offer type changes scroll
 * the store list to the first card of that kind. The IItemsModView and ITabModView members work on
 * the card lists built here, and SetTab can force a tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Ui.ActionMenu;
using ModestTree;
using Services;
using Services.Network.Responses;
using Ui.Base;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Shop
{
    [ViewDefinition("Ui/Windows/Shop", "payments_shop")]
    public class ShopView : AView<ShopViewModel>, IClosable, IItemsModView, ITabModView
    {
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private DiContainer _diContainer;
        [SerializeField] private Text _offerTypeText;
        [SerializeField] private Selector _shopTypeSelector;
        [SerializeField] private OfferTypeSelector _offerTypeSelector;
        [SerializeField] private GameObject _shopCounter;
        [SerializeField] private Text _shopCounterText;
        [SerializeField] private ScrollRect _shopScrollView;
        [SerializeField] private ScrollRect _giftsScrollView;
        [SerializeField] private StoreCardView _storeCardViewPrefab;
        [SerializeField] private GiftCardView _giftCardViewPrefab;

        private List<GiftCardView> _giftCardViews;
        private List<StoreCardView> _itemsCardsViews;
        private OfferType _selectedOfferType;
        /// <summary>
        /// Set by SetTab. While it is true, OnViewModelReady replaces the options' shop type with
        /// _modShopType.
        /// </summary>
        private bool _tabSet;
        private ShopType _modShopType;

        protected override void OnViewModelReady()
        {
            _itemsCardsViews = new List<StoreCardView>();
            _giftCardViews = new List<GiftCardView>();
            var viewOptions = (ShopViewOptions)ViewOptions;

            if (_tabSet)
            {
                viewOptions.ShopType = _modShopType;
            }
            
            ViewModel.SetViewOptions(viewOptions);
            ViewModel.StoreDataLoaded += OnStoreDataLoaded;
            _offerTypeSelector.Value.Changed += OfferTypeChanged;
            _shopTypeSelector.ButtonSelected += OnShopTypeSelectorValueChanged;
            // First throws if no button's ShopType matches, and every selector button must be a
            // ShopTypeButton for the cast to succeed.
            _shopTypeSelector.OnButtonClick(_shopTypeSelector._selectableButtons.First(b =>
                ((ShopTypeButton) b).ShopType == ViewModel.SelectedShopType));
            ViewModel.ShopNotificationsCountChanged += OnShopNotificationsCountChanged;
            // Called once here so the badge shows the current count before any change event
            // arrives.
            OnShopNotificationsCountChanged(ViewModel.UnViewedGiftCardsCount);
        }

        private void OnShopNotificationsCountChanged(int notificationsCount)
        {
            // A count of zero hides the badge, but the text is still updated.
            _shopCounter.SetActive(notificationsCount > 0);
            _shopCounterText.text = notificationsCount.ToString();
        }

        private void OnShopTypeSelectorValueChanged()
        {
            ViewModel.SelectedShopType = ((ShopTypeButton) _shopTypeSelector.SelectedButton).ShopType;
            ViewModel.GetBundles();
        }

        private void OfferTypeChanged(OfferType offerType)
        {
            Type targetType;
            // Each offer type maps to the card view model class whose first card is scrolled to;
            // any other value throws.
            switch (offerType)
            {
                case OfferType.Sets:
                    targetType = typeof(StoreBundleCardViewModel);
                    break;
                case OfferType.Bucks:
                    targetType = typeof(StoreHardCardViewModel);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(offerType), offerType, null);
            }

            var requestedCard = _itemsCardsViews.FirstOrDefault(it => it.ViewModel.GetType() == targetType);
            // Returns without scrolling when no card of that kind exists, as on the gifts tab,
            // where the store card list is empty.
            if (requestedCard == null)
            {
                return;
            }

            Debug.Log(requestedCard.ViewModel.StoreItem.pid);
            // The first card scrolls to the top. Any other card gives an offset equal to its
            // vertical distance below the content origin, in scroll-view space, minus its height.
            // For example, content at y 0 and a card at y -600 with height 200 give 600 - 200 =
            // 400.
            _shopScrollView.content.anchoredPosition = new Vector2(0f,
                requestedCard == _itemsCardsViews.First()
                    ? 0
                    : (_shopScrollView.transform.InverseTransformPoint(_shopScrollView.content.position) -
                       _shopScrollView.transform.InverseTransformPoint(requestedCard.gameObject.transform.position))
                    .y - ((RectTransform) requestedCard.transform).rect.height);
        }

        private void Redraw()
        {
            // Shows only the active tab's scroll view. The offer type selector belongs to the
            // store tab alone, and any other shop type throws.
            switch (ViewModel.SelectedShopType)
            {
                case ShopType.Shop:
                    _shopScrollView.gameObject.SetActive(true);
                    _giftsScrollView.gameObject.SetActive(false);
                    _offerTypeSelector.gameObject.SetActive(true);
                    break;
                case ShopType.Gifts:
                    _offerTypeSelector.gameObject.SetActive(false);
                    _shopScrollView.gameObject.SetActive(false);
                    _giftsScrollView.gameObject.SetActive(true);
                    break;
                default:
                    throw new NotImplementedException();
            }

            ReapplyModificators();
        }

        private void DestroyViews(IEnumerable<GameObject> views)
        {
            foreach (var gameObject in views)
            {
                Destroy(gameObject);
            }
        }
        
        private void OnStoreDataLoaded(ShopViewModel.StoreData storeData)
        {
            // Every load destroys and clears both card lists, then refills only the active tab's
            // list, so the other list stays empty until its own tab loads.
            DestroyViews(_itemsCardsViews.Select(it => it.gameObject));
            _itemsCardsViews.Clear();

            DestroyViews(_giftCardViews.Select(it => it.gameObject));
            _giftCardViews.Clear();
            
            switch (ViewModel.SelectedShopType)
            {
                case ShopType.Shop:
                    storeData.StoreItems.ForEach(InstantiateStoreItem);
                    break;
                case ShopType.Gifts:
                    storeData.Gifts.ForEach(InstantiateGiftItem);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            Redraw();
        }

        private IEnumerator SetupSelector()
        {
            yield return new WaitForEndOfFrame();
            _offerTypeSelector.Value.Value = ViewModel.GetSelector();
        }

        private void InstantiateStoreItem(AStoreCardViewModel viewModel)
        {
            // Created through the DiContainer so the card's [Inject] fields are filled.
            var cardGameObject = _diContainer.InstantiatePrefab(_storeCardViewPrefab).GetComponent<StoreCardView>();
            cardGameObject.SetViewModel(viewModel);
            cardGameObject.transform.SetParent(_shopScrollView.content.transform);
            // SetParent keeps the world transform by default, which can change the local scale
            // under a scaled canvas, so the scale is reset to 1 after reparenting.
            cardGameObject.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            _itemsCardsViews.Add(cardGameObject);
        }
        
        private void InstantiateGiftItem(GiftCardViewModel viewModel)
        {
            var cardGameObject = _diContainer.InstantiatePrefab(_giftCardViewPrefab).GetComponent<GiftCardView>();
            // Subscribed per card; OnBeforeClose removes these handlers from the cards still in
            // the list.
            cardGameObject.OpenButtonClicked += OnOpenButtonClicked;
            cardGameObject.SetViewModel(viewModel);
            cardGameObject.transform.SetParent(_giftsScrollView.content.transform);
            cardGameObject.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            _giftCardViews.Add(cardGameObject);
        }

        private void OnOpenButtonClicked(GiftCardViewModel giftCardViewModel)
        {
            // Opening a gift card opens the bundle it refers to, through the view model.
            ViewModel.OpenBundle(giftCardViewModel.GiftData.bundleId);
        }
        
        public void OnCloseButtonClick()
        {
            Close();
        }

        protected override void OnBeforeClose()
        {
            ViewModel.StoreDataLoaded -= OnStoreDataLoaded;
            _shopTypeSelector.ButtonSelected -= OnShopTypeSelectorValueChanged;
            _offerTypeSelector.Value.Changed -= OfferTypeChanged;
            
            _giftCardViews.ForEach(it => it.OpenButtonClicked -= OnOpenButtonClicked);
        }
        
        public void DisableItemsExcept(List<string> items)
        {
            // Store cards whose Id is not in items become non-interactable, and gift cards are
            // left alone. EnableItems restores every store card.
            _itemsCardsViews.Where(it => !items.Contains(it.Id)).ForEach(it => it.Interacable = false);
        }

        public void EnableItems()
        {
            _itemsCardsViews.ForEach(it => it.Interacable = true);
        }

        public GameObject AttachToItem(string itemId, string attachmentId, Vector3 offset, Vector3 rotation, Vector2 anchor)
        {
            // itemId is an index into the gift cards, not a store item id, and int.Parse throws on
            // non-numeric text. Null is returned before the lists exist or when the index is past
            // the end.
            var id = int.Parse(itemId);
            if (_giftCardViews == null || id >= _giftCardViews.Count)
            {
                return null;
            }

            var parent = _giftCardViews[id];
            var attachmentPrefab =
                ResourceProvider.UiAttachments.First(it => it.Id == attachmentId).GameObject;

            var attachment = Instantiate(attachmentPrefab, parent.transform);
            RectTransform newRectTransform = attachment.transform as RectTransform;
            // Both anchors are set to one point, so offset places the attachment relative to that
            // point on the card.
            newRectTransform.anchorMin =
                newRectTransform.anchorMax = anchor;
            newRectTransform.anchoredPosition = offset;
            newRectTransform.rotation = Quaternion.Euler(rotation);
            // Moves the attachment to the end of the sibling order so it draws over the card's
            // other children.
            attachment.transform.SetSiblingIndex(999);
            return attachment;
        }

        public void UnattachFromItem(string itemId, GameObject attachment)
        {
            // itemId is not used here, and a null attachment is ignored.
            if (attachment == null)
            {
                return;
            }
            
            Destroy(attachment);
        }

        public void SetTab(string tabId)
        {
            // While a tab is forced the user cannot switch tabs; UnsetTab enables the selector
            // again.
            _shopTypeSelector.Disable();
            _tabSet = true;
            // tabId must be the name of a ShopType member, or Enum.Parse throws. _tabSet also
            // makes a later OnViewModelReady write this type into the view options.
            _modShopType = (ShopType)Enum.Parse(typeof(ShopType), tabId);
            ViewModel.SelectedShopType = _modShopType;
        }

        public void UnsetTab()
        {
            // Clears the forced tab without switching the tab that is shown.
            _shopTypeSelector.Enabale();
            _tabSet = false;
        }
    }
}
