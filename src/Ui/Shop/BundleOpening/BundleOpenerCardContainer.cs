/*
 * One card slot in the bundle-opening screen. An Init overload fills the placeholder with an item
 * card, a currency card or an action card, and sets the counter text and icon. The Covered
 * observed value drives the reveal. Awake wires its changes to SetCover, which hides the cover,
 * shows the card and shows either the amount counter or, for an exchanged duplicate, the converted
 * amount after a delay. Init must run before the card is uncovered, because SetCover reads the
 * exchange state that Init sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Network.Responses;
using static Network.Responses.BundleOpeningResponse;
using Services;
using Services.CharactersInteractions;
using Services.Definitions;
using Services.Inventory;
using Services.Resource;
using Services.StuffObtainigService;
using TMPro;
using Ui.Customization;
using Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

namespace Ui.Shop.BundleOpening
{
    public class BundleOpenerCardContainer : MonoBehaviour
    {
        /// <summary>
        /// Starts true. Writes to Value reach SetCover through the Changed subscription made in
        /// Awake.
        /// </summary>
        public ObservedValue<bool> Covered = new ObservedValue<bool>(true);

        [SerializeField] private Sprite _actionSprite;
        [SerializeField] private ActionCardView _actionCardViewPrefab;

        [SerializeField] private TextMeshProUGUI _counterTextMeshProText;

        [SerializeField] private TextMeshProUGUI _duplicateCounterTextMeshProText;

        [SerializeField] private Image _countImage;

        [SerializeField] public Image BackgroundImage;

        [SerializeField] private Sprite _lightBackgroundSprite;
        [SerializeField] private Sprite _darkBackgroundSprite;

        [SerializeField] private Transform _cardPlaceholder;

        [SerializeField] private Transform _counterContainer;

        [SerializeField] private Transform _duplicateCounterContainer;

        [SerializeField] private GameObject _cover;

        [SerializeField] private Sprite _hardSprite;

        [SerializeField] private Sprite _softSprite;

        [SerializeField] private Sprite _recyclesSprite;

        /// <summary>
        /// Seconds to wait after the reveal before the duplicate label appears. The default is 1.
        /// </summary>
        [SerializeField] private float _coinsDelay = 1f;

        [SerializeField] private HorizontalLayoutGroup _duplicateLabelContainer;

        [SerializeField] private DOTweenAnimation _duplicateLabelContainerShowAnimation;

        [SerializeField] private GameObject _softCurrencyCardPrefab;

        [SerializeField] private GameObject _hardCurrencyCardPrefab;

        [SerializeField] private GameObject _recyclesCurrencyCardPrefab;

        [SerializeField] private List<ItemIcon> _itemIcons;
        [Inject] private ItemCard.Factory _itemCardFactory;
        [Inject] private ItemInventoryService _inventoryService;
        [Inject] private DiContainer _diContainer;
        [Inject] private ResourcesService _resourcesService;
        [Inject] private DefinitionService _definitionService;

        /// <summary>
        /// Set only by the ItemData Init, from the item card factory. OnDestroy returns it through
        /// ReturnToPool.
        /// </summary>
        private ItemCard _cardSlotView;
        /// <summary>
        /// These two fields are set only by the ConvertedItemData Init. They mark the card as a
        /// duplicate converted into currency and hold the amount shown for it.
        /// </summary>
        private bool _exhchange;
        private int _exchangedCurencyCount;

        /// <summary>
        /// Turns the EventTrigger on the cover object on or off. The cover must carry one, or
        /// setting this throws.
        /// </summary>
        public bool Clickable
        {
            set
            {
                _cover
                    .GetComponent<EventTrigger>().enabled = value;
            }
        }

        /// <summary>
        /// Swaps the background sprite. Any value other than Light or Dark throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public State BackgroundState
        {
            set
            {
                switch (value)
                {
                    case State.Light:
                        BackgroundImage.sprite = _lightBackgroundSprite;
                        break;
                    case State.Dark:
                        BackgroundImage.sprite = _darkBackgroundSprite;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }

        /// <summary>
        /// The initial true value is set before this subscription, so the cover's starting state
        /// comes from the prefab and not from SetCover.
        /// </summary>
        private void Awake()
        {
            Covered.Changed += SetCover;
        }

        /// <summary>
        /// Uncovering shows the placeholder and shows the amount counter for normal cards.
        /// Exchanged duplicates hide the counter and start the delayed duplicate label instead.
        /// Covering again hides the placeholder but leaves the counters as they were.
        /// </summary>
        private void SetCover(bool covered)
        {
            _cover.SetActive(covered);
            if (!covered)
            {
                if (!_exhchange)
                {
                    _counterContainer.gameObject.SetActive(true);
                }
                else
                {
                    _counterContainer.gameObject.SetActive(false);
                }
            }

            _cardPlaceholder.gameObject.SetActive(!covered);

            if (!covered && _exhchange)
            {
                // The coroutine runs on this component, so the GameObject must be active for it to
                // start.
                StartCoroutine(DuplicateCardConverting(_exchangedCurencyCount));
            }
        }

        public void ShowDuplicateCounterContainer()
        {
            _duplicateCounterContainer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Reveals the card by clearing Covered, which reaches SetCover through the subscription.
        /// </summary>
        public void OnAnimationComnplete()
        {
            Covered.Value = false;
        }

        /// <summary>
        /// Spawns a card for the inventory item found by type, id and pattern. The counter reads
        /// "x3" for an Amount of 3, and its icon comes from _itemIcons. First throws if no entry
        /// matches the item type.
        /// </summary>
        public void Init(ItemData itemData)
        {
            _cardSlotView = _itemCardFactory.Spawn(_inventoryService.GetItem(
                itemData.InventoryItemType, new KeyValuePair<string, string>(itemData.Id, itemData.Pattern)));

            PutCardToCorrectPlace(_cardSlotView.gameObject);

            _counterTextMeshProText.text = $"x{itemData.Amount}";

            _countImage.sprite = _itemIcons.First(it => it.ItemType == itemData.InventoryItemType).Sprite;
        }

        /// <summary>
        /// An Unknown item type is shown as an action card, with its Id used as the action id.
        /// Either way the card is then flagged as a duplicate worth ConvertedValue, which SetCover
        /// shows on reveal.
        /// </summary>
        public void Init(ConvertedItemData convertedItemData)
        {
            if (convertedItemData.ItemData.InventoryItemType == ItemType.Unknown)
            {
                Init(convertedItemData.ItemData.Id);
            }
            else
            {
                Init(convertedItemData.ItemData);
            }

            _exchangedCurencyCount = convertedItemData.ConvertedValue;
            _exhchange = true;
        }

        /// <summary>
        /// The prefab is instantiated through the container so its components get injected. Any
        /// other currency type throws before a card is placed, but after the counter text has been
        /// set.
        /// </summary>
        public void Init(CurrencyType currencyType, int count, bool showWithAnimation = false)
        {
            _counterTextMeshProText.text = $"x{count}";

            GameObject currencyCardInstance = null;

            switch (currencyType)
            {
                case CurrencyType.Buck:
                    currencyCardInstance = _diContainer.InstantiatePrefab(_hardCurrencyCardPrefab);
                    _countImage.sprite = _hardSprite;
                    break;
                case CurrencyType.Coin:
                    currencyCardInstance = _diContainer.InstantiatePrefab(_softCurrencyCardPrefab);
                    _countImage.sprite = _softSprite;
                    break;
                case CurrencyType.Recycles:
                    currencyCardInstance = _diContainer.InstantiatePrefab(_recyclesCurrencyCardPrefab);
                    _countImage.sprite = _recyclesSprite;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(currencyType), currencyType, null);
            }

            PutCardToCorrectPlace(currencyCardInstance);

            // The prefab's DOTweenAnimation plays only when requested and when the component
            // exists.
            if (showWithAnimation && currencyCardInstance.GetComponent<DOTweenAnimation>() != null)
            {
                currencyCardInstance.GetComponent<DOTweenAnimation>().DOPlay();
            }
        }

        /// <summary>
        /// Only item cards come from the factory, so only they are handed back here.
        /// </summary>
        private void OnDestroy()
        {
            if(_cardSlotView == null)
                return;
            
            _cardSlotView.ReturnToPool();
        }

        /// <summary>
        /// The card is parented without keeping its world position and given pivot and anchors of
        /// (0.5, 0.5), with anchoredPosition (1, 1). It must have a RectTransform.
        /// </summary>
        private void PutCardToCorrectPlace(GameObject currencyCardInstance)
        {
            currencyCardInstance.transform.SetParent(_cardPlaceholder, false);
            currencyCardInstance.GetComponent<RectTransform>().SetPivotAndAnchors(new Vector2(0.5f, 0.5f));
            currencyCardInstance.GetComponent<RectTransform>().anchoredPosition = Vector2.one;
        }

        /// <summary>
        /// The view model is injected first because its post-inject step loads the definition that
        /// SetViewModel then reads.
        /// </summary>
        internal void Init(string action)
        {
            var viewModel = new ActionCardViewModel(action);
            _diContainer.Inject(viewModel);

            var actionCardView = _diContainer.InstantiatePrefabForComponent<ActionCardView>(_actionCardViewPrefab);
            actionCardView.transform.SetParent(_cardPlaceholder, false);
            actionCardView.SetViewModel(viewModel, _resourcesService);

            _countImage.sprite = _actionSprite;
        }

        private IEnumerator DuplicateCardConverting(int count)
        {
            // WaitForSeconds uses scaled time, so a slowed timescale delays the label further.
            yield return new WaitForSeconds(_coinsDelay);

            _duplicateCounterTextMeshProText.text = $"x{count}";
            _duplicateLabelContainer.gameObject.SetActive(true);

            _duplicateLabelContainerShowAnimation.DOPlay();
        }

        /// <summary>
        /// Inspector entry pairing an item type with the icon shown beside its counter.
        /// </summary>
        [Serializable]
        public class ItemIcon
        {
            public ItemType ItemType;
            public Sprite Sprite;
        }

        public enum State
        {
            Light,
            Dark
        }
    }
}
