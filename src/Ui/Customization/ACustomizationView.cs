/*
 * Base view for customization screens that lays out item cards, spawned from the view model's
 * factory, inside a scroll view. A click on a card runs OnItemSelected, which fires
 * ItemSelectedSignal and highlights matching cards. It then shows the item on the right detail
 * card and passes it to the view model. The obtain button follows the shown item's Obtained count
 * through a subscription that is replaced on each selection. The view can also limit which items
 * respond to clicks, attach prefabs to cards, and slide both panels out before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using DG.Tweening;
using Services;
using Ui.Base;
using Ui.ColorSelector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Ui.Customization
{
    public abstract partial class ACustomizationView<T> : AView<T>, IItemsModView where T : ACustomizationViewModel
    {
        [SerializeField] protected CategorySelector _categorySelector;
        [SerializeField] protected SubCategorySelector _subcategorySelector;
        [SerializeField] protected ItemPatternSelector _itemPatternSelector;

        [SerializeField] private ScrollRect _cardsScrollView;
        [SerializeField] private ItemCard _rightCardView;
        [SerializeField] private RectTransform _contentIsEptyMessageRectTransform;
        [SerializeField] private ActiveInactiveButtonComponent _obtainButton;
        [SerializeField] private RectTransform _rightPanel;
        [SerializeField] private RectTransform _leftPanel;
        
        [Inject] private ItemSelectedSignal _itemSelectedSignal;

        /// <summary>
        /// The hidden positions are the anchored-position targets of the closing tween.
        /// </summary>
        [SerializeField] private Vector3 _leftPanelHiddenPosition;
        [SerializeField] private Vector3 _leftPanelShownPosition;
        [SerializeField] private Vector3 _rightPanelHiddenPosition;
        [SerializeField] private Vector3 _rightPanelShownPosition;
        
        private IEnumerable<IItem> items;
        private readonly List<ItemCard> _cards = new List<ItemCard>();
        /// <summary>
        /// Maps a category value to its subcategory names. InitSubcategories indexes it with the
        /// current category, so that key must exist and its list must not be empty.
        /// </summary>
        private readonly Dictionary<string, List<string>> _categories = new Dictionary<string, List<string>>();

        /// <summary>
        /// Prefers the first item with a positive Obtained count, then the first one whose
        /// IsSameIdPutOn is true, and otherwise the first item. An empty list makes First throw.
        /// </summary>
        private IItem SelectedItem(List<IItem> allItems)
        {
            var selItem =
                allItems.Find(x => x.Obtained.Value > 0) ??
                allItems.Find(x => x.IsSameIdPutOn.Value);

            return selItem ?? allItems.First();
        }
        
        private void InitSubcategories()
        {
            // Offers the current category's subcategories and uses the first of them as the
            // initial value.
            _subcategorySelector.CreateButtonsValues(
                _categories[_categorySelector.Value.Value],
                _categories[_categorySelector.Value.Value].First(),
                x => ViewModel.subcategoryButtonFactory.Create(x, ViewModel.CategoryServiceInstance),
                null);
        }

        public void OnApplyButtonPressed()
        {
            ViewModel.Apply();
        }

        public void OnCancelButtonPresed()
        {
            ViewModel.Cancel();
        }
        
        private DG.Tweening.Sequence _sequence;
        private bool _closing;

        /// <summary>
        /// Calls made while a close is already running are ignored. Join runs both 0.5 s panel
        /// moves together, and AppendCallback calls Close only after both have finished.
        /// </summary>
        public void ShowClosingAnimation()
        {
            if (_closing)
            {
                return;
            }

            _closing = true;
            _sequence = DOTween.Sequence();
            _sequence.Join(_leftPanel.DOAnchorPos(_leftPanelHiddenPosition, 0.5f).SetEase(Ease.OutCubic));
            _sequence.Join(_rightPanel.DOAnchorPos(_rightPanelHiddenPosition, 0.5f).SetEase(Ease.OutCubic));
            _sequence.AppendCallback(Close);
            _sequence.Play();
        }
        
        private ItemCard InstantiateElement(IItem item)
        {
            var element = ViewModel.ItemViewFactory.Spawn(item);
            
            element.transform.SetAsLastSibling();
            // Each card is subscribed here and must be unsubscribed in ClearContent
            // before despawning, or pooled cards keep stale handlers.
            element.Clicked += OnItemSelected;
            element.transform.SetParent(_cardsScrollView.content.transform);
            // SetParent keeps world scale by default and so can change localScale under a scaled
            // content. Resetting it to one undoes that.
            element.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            _cards.Add(element);

            return element;
        }

        /// <summary>
        /// Handlers are removed before the cards go back to the pool, the list is emptied, and any
        /// leftover scroll inertia is stopped.
        /// </summary>
        private void ClearContent()
        {
            foreach (var cardItem in _cards)
            {
                cardItem.Clicked -= OnItemSelected;
            }
            _cards.ForEach(it => ViewModel.ItemViewFactory.Despawn(it));
            _cards.Clear();
            _cardsScrollView.StopMovement();
        }

        /// <summary>
        /// Removes the handler from the item shown before. It is null until the first selection,
        /// hence the null-conditional call.
        /// </summary>
        private Action _unsubscribeObtained;

        private void UpdateRightCard(IItem item)
        {
            // The old subscription is dropped before the new closure replaces it. Otherwise the
            // previous item would keep driving the obtain button.
            _rightCardView.Unsubscribe();
            _rightCardView.SetItem(item);
            _unsubscribeObtained?.Invoke();
            _unsubscribeObtained = () => item.Obtained.Changed -= SelectedItemObtainedChanged;
            item.Obtained.Changed += SelectedItemObtainedChanged;
            // Called once right away so the button matches the current count without waiting for a
            // change.
            SelectedItemObtainedChanged(item.Obtained.Value);
            InitPatternSelector(item);
        }

        private void OnItemSelected(IItem item)
        {
            // A null _enabledItems means no restriction. Otherwise, clicks on ids outside the list
            // are ignored.
            if (_enabledItems != null && !_enabledItems.Contains(item.ItemId))
            {
                return;
            }
            
            _itemSelectedSignal.Fire(Id, item.ItemId);
            foreach (var card in _cards)
            {
                // The match is by ItemId, so every card sharing that id is marked selected and all
                // others are cleared.
                card.Select(item.ItemId == card.Item.ItemId);
            }

            UpdateRightCard(item);
            // The view model takes the item last, so the pattern selector above still sees the
            // previous item and selects the new one's pattern.
            ViewModel.OnItemSelected(item);
        }
        
        public void TryToObtain()
        {
            ViewModel.TryToObtain();
        }

        /// <summary>
        /// The button is active only below MaxCount with no NotObtainableReason. For example, with
        /// MaxCount 1 it is active at a count of 0 and inactive at 1.
        /// </summary>
        private void SelectedItemObtainedChanged(int b)
        {
            if (ViewModel.SelectedItem == null)
            {
                return;
            }

            _obtainButton.Active = b < ViewModel.SelectedItem.Definition.MaxCount &&
                                     ViewModel.SelectedItem.NotObtainableReason == null;

        }
        
        private List<string> _enabledItems = null;
        
        public void DisableItemsExcept(List<string> items)
        {
            _categorySelector.Interacable = false;
            _subcategorySelector.Interacable = false;
            
            // Copied so that later changes to the caller's list do not alter the click filter.
            _enabledItems = new List<string>(items);
            _cards.ForEach(it => it.Interacable = items.Contains(it.Item.ItemId));
        }
        
        public void EnableItems()
        {
            _categorySelector.Interacable = true;
            _subcategorySelector.Interacable = true;
            
            _cards.ForEach(it => it.Interacable = true);
        }

        /// <summary>
        /// Returns null when no card has the id. First throws if ResourceProvider has no attachment
        /// with attachmentId, and the cast requires the prefab root to be a RectTransform.
        /// </summary>
        public GameObject AttachToItem(string itemId, string attachmentId, Vector3 offset, Vector3 rotation, Vector2 anchor)
        {
            var card = _cards.FirstOrDefault(it => it.Item.ItemId == itemId);
            if (card == null)
            {
                return null;
            }
            
            var prefab = ResourceProvider.UiAttachments.First(it => it.Id == attachmentId).GameObject;
            var obj = Object.Instantiate(prefab, card.transform);

            var rectTransform = (RectTransform)obj.transform;
            // Equal min and max anchors pin the attachment to one point of the card, and offset is
            // measured from that point.
            rectTransform.anchorMin = rectTransform.anchorMax = anchor;
            rectTransform.anchoredPosition = offset;
            rectTransform.rotation = Quaternion.Euler(rotation);
            // Unity clamps an index past the end to the last slot, so the attachment is drawn
            // above the card's other children.
            obj.transform.SetSiblingIndex(999);
            
            return obj;
        }

        public void UnattachFromItem(string itemId, GameObject attachment)
        {
            if (attachment == null)
            {
                return;
            }
            
            Object.Destroy(attachment);
        }
    }
}
