/*
 * Fills the bundle opening window with cards when a bundle is opened and lets the tutorial pin
 * attachments to those cards. OnBundleOpened resets the card area, then adds cards in a fixed
 * order: items, converted duplicates, actions, then coin, buck and recycle amounts. It finally
 * switches the buttons to the not-yet-opened state and updates the bundle counter. The card order
 * matters because AttachToItem addresses cards by their index in _cardContainers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ui.Shop.BundleOpening
{
    /// <summary>
    /// The cards half of the bundle opening window: one card per item, duplicate, action and
    /// currency of the opened bundle, and the tutorial's hints on them.
    /// </summary>
    public partial class BundleOpeningView
    {
        private void OnBundleOpened(BundleOpeningViewModel.BundleOpenedResult result)
        {
            Clear();
            Init();

            foreach (var card in result.Cards)
            {
                NewCardContainer().Init(card);
            }

            foreach (var converted in result.ConvertedCards)
            {
                NewCardContainer().Init(converted);
            }

            foreach (var action in result.actions)
            {
                NewCardContainer().Init(action);
            }

            // Each amount in each list gets its own card, e.g. two soft amounts give two coin
            // cards.
            result.SoftCurrencies.ForEach(amount => NewCardContainer().Init(CurrencyType.Coin, amount));
            result.HardCurrencies.ForEach(amount => NewCardContainer().Init(CurrencyType.Buck, amount));
            result.RecycleCurrencies.ForEach(amount => NewCardContainer().Init(CurrencyType.Recycles, amount));

            _notOpenedButtonsPlaceholder.gameObject.SetActive(true);
            _openedButtonsPlaceholder.gameObject.SetActive(false);
            _openNextButton.gameObject.SetActive(ViewModel.MoreBundlesAvaliable);
            // The counter is hidden at zero, but its text is still set.
            _bundleCounter.gameObject.SetActive(ViewModel.BundlesCount > 0);
            _bundleCounterText.text = ViewModel.BundlesCount.ToString();
        }

        private BundleOpenerCardContainer NewCardContainer()
        {
            // Instantiated through the Zenject container so the card's injected members are
            // filled, then handed to AddCardContainer.
            var container = _diContainer.InstantiatePrefabForComponent<BundleOpenerCardContainer>(_bundleOpenerCardContainerPrefab);
            AddCardContainer(container);
            return container;
        }

        /// <summary>
        /// Items are card indexes, as DisableItemsExcept takes them.
        /// </summary>
        public GameObject AttachToItem(string itemId, string attachmentId, Vector3 offset, Vector3 rotation, Vector2 anchor)
        {
            int index;
            // The id must parse as a card index in range. With three cards, "2" attaches to the
            // third card, while "3", "-1" or "hat" return null and attach nothing.
            if (!int.TryParse(itemId, out index) || index < 0 || index >= _cardContainers.Count)
            {
                return null;
            }

            return Attach(_cardContainers[index].transform, attachmentId, offset, rotation, anchor);
        }

        public void UnattachFromItem(string itemId, GameObject attachment)
        {
            // The item id plays no part; the attachment alone is removed.
            Unattach(attachment);
        }

        private GameObject Attach(Transform target, string attachmentId, Vector3 offset, Vector3 rotation, Vector2 anchor)
        {
            var prefab = ResourceProvider.UiAttachments.Find(it => it.Id == attachmentId).GameObject;
            var attachment = Instantiate(prefab, target);
            var rectTransform = (RectTransform) attachment.transform;
            // Both anchors collapse to one point, so offset is measured from that point of the
            // card; e.g. anchor (0.5, 1) places the attachment relative to the card's top centre.
            rectTransform.anchorMin = rectTransform.anchorMax = anchor;
            rectTransform.anchoredPosition = offset;
            // Rotation is set in world space from Euler angles in degrees, not relative to the
            // card's own rotation.
            rectTransform.rotation = Quaternion.Euler(rotation);
            return attachment;
        }
    }
}
