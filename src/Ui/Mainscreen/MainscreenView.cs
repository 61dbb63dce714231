/*
 * Drives the main-screen HUD: it mirrors view-model stats, counters and event state into icons and
 * texts, and wires both static and spawned buttons to the view model. OnViewModelReady builds the
 * item-to-icon and item-to-text maps, paints the current values by calling each handler directly,
 * then subscribes to the matching view-model events; OnBeforeClose removes those same
 * subscriptions. Buttons pass through InitButtons and UninitButtons, which keep per-button state
 * handlers, click listeners, the base class's Buttons and UiElements lists, and UI modificators in
 * step. ButtonsListOnChanged tears down and respawns the dynamic buttons each time the view
 * model's list changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using Opencoding.Console;
using Services;
using Ui.Base;
using Ui.EventCreate;
using Ui.Item;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Zenject;

namespace Ui.Mainscreen
{
    [ViewDefinition("Ui/Hud/HudDefault", "hud_default")]
    public sealed class MainscreenView : AView<MainscreenViewModel>
    {
        [Inject]
        private ICharacterAvatarImageProvider _characterAvatarImageProvider;
        [Inject]
        private CharacterStateService _characterStateService;
        [Inject]
        private DiContainer _diContainer;
        
        [SerializeField]
        private Transform _leftDynamicButtonPlaceholder;
        [SerializeField]
        private Transform _rightDynamicButtonPlaceholder;
        [SerializeField]
        private Image _starIconImage;
        [SerializeField]
        private ProgressBarInfoView _levelProgressInfo;
        [SerializeField]
        private TMPro.TextMeshProUGUI _levelTextMeshProText;
        [SerializeField]
        private Image _avatarImage;
        [SerializeField]
        private Image _charismaIconImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI _charismaAmountTextMeshProText;
        [SerializeField]
        private Image _softCurrencyIconImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI _softCurrencyTextMeshProText;
        [SerializeField]
        private Image _hardCurrencyIconImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI _hardCurrencyTextMeshProText;
        [SerializeField]
        private Image _recyclateCurrencyIconImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI _recyclateCurrencyTextMeshProText;
        [SerializeField]
        private Image _shopIconImage;
        [SerializeField]
        private GameObject _shopCounter;
        [SerializeField]
        private TMPro.TextMeshProUGUI _shopCounterTextMeshProText;
        [SerializeField]
        private Button _tasksButton;
        [SerializeField]
        private GameObject _tasksCounter;
        [SerializeField]
        private TMPro.TextMeshProUGUI _tasksCounterTextMeshProText;
        [SerializeField]
        private Button _consoleButton;
        [SerializeField]
        private TimerView _eventCountdownTimerView;
        [SerializeField]
        private Sprite _femaleAvatarImage;
        [SerializeField]
        private Sprite _maleAvatarImage;
        [SerializeField]
        private Material _grayscaleMaterial;
        [SerializeField]
        private RectTransform _eventsNotificationsCounter;
        [SerializeField]
        private TMPro.TextMeshProUGUI _eventsNotificationsCounterTextMeshProText;
        [SerializeField]
        private List<HudButtonData> _staticButtons;

        [SerializeField]
        private List<HudButtonData> _dynamicButtonPrefabs;

        /// <summary>
        /// Buttons spawned from _dynamicButtonPrefabs; they are owned by this view and destroyed on
        /// each rebuild.
        /// </summary>
        private readonly List<HudButtonData> _dynamicButtons = new List<HudButtonData>();
        /// <summary>
        /// Maps an item to the icon that fly-to and pulse animations target; it has no entry for
        /// Level.
        /// </summary>
        private Dictionary<ItemName, GameObject> _destinationPoints;

        private Dictionary<ItemName, TMPro.TextMeshProUGUI> _itemsTextMeshProTexts;
        private float _levelProgressbarFullFillingAmount;

        /// <summary>
        /// Returns a world position; an item without an entry, such as Level, throws
        /// KeyNotFoundException.
        /// </summary>
        public Vector3 GetDestinationPointByItemName(ItemName itemName)
        {
            return _destinationPoints[itemName].transform.position;
        }

        protected override void OnViewModelReady()
        {
            _destinationPoints = new Dictionary<ItemName, GameObject>
            {
                {ItemName.Experience, _starIconImage.gameObject},
                {ItemName.Charisma, _charismaIconImage.gameObject},
                {ItemName.Coin, _softCurrencyIconImage.gameObject},
                {ItemName.Buck, _hardCurrencyIconImage.gameObject},
                {ItemName.Recyclate, _recyclateCurrencyIconImage.gameObject},
                {ItemName.Bundle, _shopIconImage.gameObject}
            };

            _itemsTextMeshProTexts = new Dictionary<ItemName, TMPro.TextMeshProUGUI>
            {
                {ItemName.Level, _levelTextMeshProText},
                {ItemName.Charisma, _charismaAmountTextMeshProText},
                {ItemName.Coin, _softCurrencyTextMeshProText},
                {ItemName.Buck, _hardCurrencyTextMeshProText},
                {ItemName.Recyclate, _recyclateCurrencyTextMeshProText},
                {ItemName.Bundle, _shopCounterTextMeshProText}
            };

            var numberFormatter =
                (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
            numberFormatter.NumberGroupSeparator = " ";
            
            _consoleButton.gameObject.SetActive(false);
            
            _avatarImage.sprite = _characterAvatarImageProvider.GetAvatar(_characterStateService.CharacterId);

            _levelProgressInfo.MaxValue = _characterStateService.CharacterStatsModel.NextLvlExp;
            _levelProgressInfo.CurentValue = _characterStateService.CharacterStatsModel.Experience;
            
            // Each stat is pushed once before the handlers are subscribed, so the HUD shows
            // current values without waiting for a change event.
            OnStatCountChanged(ItemName.Level, ViewModel.GetStat(ItemName.Level));
            OnStatCountChanged(ItemName.Experience, ViewModel.GetStat(ItemName.Experience));
            OnStatCountChanged(ItemName.Charisma, ViewModel.GetStat(ItemName.Charisma));
            OnStatCountChanged(ItemName.Coin, ViewModel.GetStat(ItemName.Coin));
            OnStatCountChanged(ItemName.Buck, ViewModel.GetStat(ItemName.Buck));
            OnStatCountChanged(ItemName.Recyclate, ViewModel.GetStat(ItemName.Recyclate));

            ViewModel.StatCountChanged += OnStatCountChanged;
            ViewModel.StatCountChangedAnimationRequared += OnStatCountChangedAnimationRequared;
            ViewModel.ShopNotificationsCountChanged += OnShopNotificationsCountChanged;
            OnShopNotificationsCountChanged(ViewModel.UnViewedGiftCardsCount);
            
            ViewModel.TasksCounterChanged += OnTasksCounterChanged;
            OnTasksCounterChanged();

            ViewModel.EventsNotificationsCountChanged += OnEventsNotificationsCountChanged;
            OnEventsNotificationsCountChanged(ViewModel.UnViewedEventsCount);
            
            ViewModel.ButtonsList.Changed += ButtonsListOnChanged;
            ButtonsListOnChanged(ViewModel.ButtonsList.Value);

            ViewModel.LocationLoaded += OnLocationLoaded;
            OnLocationLoaded();
            
            ViewModel.EventJoined += OnEventJoined;
            ViewModel.CurrentEventStarted += OnCurrentEventStarted;
            ViewModel.CurrentEventEnded += OnCurrentEventEnded;
            ViewModel.EventLeft += OnEventLeft;
            
            if(ViewModel.InEvent)
                OnEventJoined(ViewModel.CurrentEvent);

            // Replaces the map built above with the same entries plus Rating, which points at the
            // avatar, so a rating change with animation pulses the avatar.
            _destinationPoints = new Dictionary<ItemName, GameObject>
            {
                {ItemName.Experience, _starIconImage.gameObject},
                {ItemName.Charisma, _charismaIconImage.gameObject},
                {ItemName.Coin, _softCurrencyIconImage.gameObject},
                {ItemName.Buck, _hardCurrencyIconImage.gameObject},
                {ItemName.Recyclate, _recyclateCurrencyIconImage.gameObject},
                {ItemName.Bundle, _shopIconImage.gameObject},
                {ItemName.Rating, _avatarImage.gameObject}
            };
            
            // Static buttons are initialised last, after every map and subscription exists;
            // dynamic buttons go through the same InitButtons inside ButtonsListOnChanged.
            InitButtons(_staticButtons);
        }

        private void Start()
        {
            var danceBattleButtonData = _staticButtons.FirstOrDefault(x => x.ButtonType == ButtonTypesEnum.DanceBattle);

            if (danceBattleButtonData != null)
            {
                // The dance battle button's world position is given to the view model as the start
                // point for its stat fly-in animation before that animation is requested.
                ViewModel.DanceBattleAnimatedStatsFlyInStartPosition = danceBattleButtonData.gameObject.GetComponent<RectTransform>().position;
                ViewModel.RunDanceBattleFinishedStatsFlyInAnimationIfNecessary();
            }
        }

        private void OnLocationLoaded()
        {
            UpdateDynamicShopButtonNotificationsCount(ViewModel.UnViewedGiftCardsCount);
        }

        private void OnEventJoined(EventViewModel eventViewModel)
        {
            _eventCountdownTimerView.gameObject.SetActive(true);
            
            _eventCountdownTimerView.SetViewModel(eventViewModel);
        }

        private void OnCurrentEventStarted(EventViewModel eventViewModel)
        {
            _eventCountdownTimerView.gameObject.SetActive(true);
            
            _eventCountdownTimerView.SetViewModel(eventViewModel);
        }

        private void OnCurrentEventEnded(EventViewModel eventViewModel)
        {
            _eventCountdownTimerView.gameObject.SetActive(false);
        }

        private void OnEventLeft()
        {
            _eventCountdownTimerView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Detaches from the view model, including the button state handlers.
        /// </summary>
        protected override void OnBeforeClose()
        {
            ViewModel.LocationLoaded -= OnLocationLoaded;
            ViewModel.StatCountChanged -= OnStatCountChanged;
            ViewModel.StatCountChangedAnimationRequared -= OnStatCountChangedAnimationRequared;
            ViewModel.ShopNotificationsCountChanged -= OnShopNotificationsCountChanged;
            ViewModel.TasksCounterChanged -= OnTasksCounterChanged;
            ViewModel.ButtonsList.Changed -= ButtonsListOnChanged;
            ViewModel.EventsNotificationsCountChanged -= OnEventsNotificationsCountChanged;
            ViewModel.EventJoined -= OnEventJoined;
            ViewModel.CurrentEventStarted -= OnCurrentEventStarted;
            ViewModel.CurrentEventEnded -= OnCurrentEventEnded;
            ViewModel.EventLeft -= OnEventLeft;

            // Handlers were stored on each HudButtonData by InitButtons, so the same delegate
            // instance can be removed here for static and dynamic buttons alike.
            foreach (var button in _staticButtons.Concat(_dynamicButtons))
                ViewModel.ButtonStates[button.ButtonType].Changed -= button.Handler;
        }

        private void OnDestroy()
        {
            ViewModel.OnBeforeViewDestroyed();
        }

        private void UpdateStatCount(ItemName itemName, int count, bool withAnimation = false)
        {
            // Experience and Rating have no text entry and are let through; any other item without
            // a text logs an error and changes nothing.
            if (itemName != ItemName.Experience && itemName != ItemName.Rating &&
                _itemsTextMeshProTexts.ContainsKey(itemName) == false)
            {
                Debug.LogError(string.Format("_itemsTexts do not contain item for {0}", itemName));
                return;
            }

            if (withAnimation)
            {
                // Animated updates need a target icon. Level has none, so an animated Level update
                // logs an error and returns before its text is written.
                if (!_destinationPoints.ContainsKey(itemName))
                {
                    Debug.LogError(string.Format("_destinationPoints do not contain item for {0}", itemName));
                    return;
                }
                
                _destinationPoints[itemName].GetComponent<DOTweenAnimation>().DORestartById("StatAmountChangedAnimation");
            }

            switch (itemName)
            {
                case ItemName.Charisma:
                case ItemName.Rating:
                case ItemName.Coin:
                case ItemName.Buck:
                case ItemName.Recyclate:
                case ItemName.Bundle:
                case ItemName.Level:
                    if (itemName == ItemName.Rating)
                        break;
                    
                    // With animation, the text shows the view model's current stat instead of the
                    // passed count, so the label matches the value after the change.
                    if (withAnimation)
                    {
                        _itemsTextMeshProTexts[itemName].text = ViewModel.GetStat(itemName).ToString();
                    }
                    else
                    {
                        _itemsTextMeshProTexts[itemName].text = count.ToString();
                    }

                    // For Bundle, the shop counter badge is shown only while the stat is above
                    // zero.
                    if (itemName == ItemName.Bundle)
                        _shopCounter.SetActive(ViewModel.GetStat(itemName) > 0);
                    break;
                case ItemName.Experience:
                    if (withAnimation)
                        OnLevelProgressChanged(ViewModel.GetStat(itemName));
                    else
                        OnLevelProgressChanged(count);
                    break;
                default:
                    // Any item outside the listed cases throws, so adding a new ItemName that
                    // reaches here needs a case of its own.
                    throw new ArgumentOutOfRangeException(nameof(itemName), itemName, null);
            }
        }

        private void OnStatCountChanged(ItemName itemName, int count)
        {
            UpdateStatCount(itemName, count);
        }

        private void OnStatCountChangedAnimationRequared(ItemName itemName, int count)
        {
            UpdateStatCount(itemName, count, true);
        }

        private void OnLevelProgressChanged(int percentage)
        {
            // Both the bar's maximum and current value are re-read from the character stats model
            // on each update.
            _levelProgressInfo.MaxValue = _characterStateService.CharacterStatsModel.NextLvlExp;
            _levelProgressInfo.CurentValue = _characterStateService.CharacterStatsModel.Experience;
        }

        private void OnShopNotificationsCountChanged(int notificationsCount)
        {
            _shopCounter.SetActive(notificationsCount > 0);
            _shopCounterTextMeshProText.text = notificationsCount.ToString();
            
            UpdateDynamicShopButtonNotificationsCount(notificationsCount);
        }

        private void UpdateDynamicShopButtonNotificationsCount(int notificationsCount)
        {
            // The dynamic shop button is found by its ShopButtonView component; when no such
            // button is spawned, the count is dropped.
            var shopHudButtonData = _dynamicButtons
                .FirstOrDefault(button => button.Button.gameObject.GetComponent<ShopButtonView>() != null);

            if (shopHudButtonData != null)
            {
                shopHudButtonData.Button.GetComponent<ShopButtonView>()
                    .SetNotificationsCount(notificationsCount);
            }
        }

        private void OnTasksCounterChanged()
        {
            _tasksCounter.SetActive(ViewModel.TasksCounter > 0);
            _tasksCounterTextMeshProText.text = ViewModel.TasksCounter.ToString();
        }

        private void OnEventsNotificationsCountChanged(int notificationsCount)
        {
            _eventsNotificationsCounter.gameObject.SetActive(notificationsCount > 0);
            _eventsNotificationsCounterTextMeshProText.text = notificationsCount.ToString();
        }

        public void OnConsoleButtonClick()
        {
            DebugConsole.IsVisible = !DebugConsole.IsVisible;
        }

        private void InitButtons(List<HudButtonData> buttons)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                var button = buttons[i];
                var enabled = ViewModel.ButtonStates[button.ButtonType];

                // Initial material: an enabled button gets its override material, or none; a
                // disabled one gets its override, or the grayscale material.
                button.Image.material = enabled.Value
                    ? !button.OverrideEnabledMaterial ? null : button.EnabledMaterial
                    : !button.OverrideDisabledMaterial ? _grayscaleMaterial : button.DiasabledMaterial;

                // Later state changes switch only between no material and grayscale. The handler
                // is kept on the button so it can be detached later.
                button.Handler = x => { button.Image.material = x ? null : _grayscaleMaterial; };
                
                enabled.Changed += button.Handler;
                
                // The lambda captures the per-iteration local button, so each listener reports its
                // own ButtonType.
                button.Button.onClick.AddListener(() =>
                {
                    ViewModel.HandleButtonClick(button.ButtonType);
                });

                var hudGleamView = button.GetComponent<UiElementButton>();
                if (hudGleamView != null)
                    UiElements.Add(hudGleamView);

                var unityButton = button.GetComponent<Button>();
                Buttons.Add(unityButton);
            }

            // Modificators are applied only after every button in this batch has been registered
            // in Buttons and UiElements.
            var list = UiModificationService.GetModificators(Id).ToList();
            list.ForEach(it => it.Apply(this));
        }

        private void UninitButtons(List<HudButtonData> buttons)
        {
            // Modificators are unapplied before the buttons are removed from the base lists,
            // reversing the order InitButtons uses.
            var list = UiModificationService.GetModificators(Id).ToList();
            list.ForEach(it => it.Unapply(this));
            
            foreach (var button in buttons)
            {
                var enabled = ViewModel.ButtonStates[button.ButtonType];
                
                enabled.Changed -= button.Handler;
                
                button.Button.onClick.RemoveAllListeners();

                var unityButton = button.GetComponent<Button>();
                Buttons.Remove(unityButton);

                var uiButton = button.GetComponent<UiElementButton>();
                if (uiButton != null)
                    UiElements.Remove(uiButton);
            }
        }

        private void ButtonsListOnChanged(List<ButtonTypesEnum> buttonTypes)
        {
            // Old dynamic buttons are detached before being destroyed, so no view-model handler
            // still refers to them.
            UninitButtons(_dynamicButtons);
            _dynamicButtons.ForEach(it => Destroy(it.gameObject));
            _dynamicButtons.Clear();

            foreach (var buttonType in buttonTypes)
            {
                // First throws InvalidOperationException when no prefab matches a requested type.
                var template = _dynamicButtonPrefabs.First(it => it.ButtonType == buttonType);
                Transform parent = null;
                // The button at index 0 goes to the left placeholder and the one at index 1 to the
                // right; any later ones get a null parent. For [Shop, Tasks], Shop goes left and
                // Tasks goes right. Because IndexOf returns the first match, a repeated type takes
                // the slot of its first occurrence.
                if (buttonTypes.IndexOf(buttonType) == 0)
                    parent = _leftDynamicButtonPlaceholder;
                if (buttonTypes.IndexOf(buttonType) == 1)
                    parent = _rightDynamicButtonPlaceholder;
                var button = Instantiate(template, parent, false);
                // The instance is injected after Instantiate, so its components get their
                // dependencies before InitButtons wires them.
                _diContainer.InjectGameObject(button.gameObject);
                _dynamicButtons.Add(button);
            }

            InitButtons(_dynamicButtons);
            // A freshly spawned shop button starts with no count, so the current unviewed gift
            // card count is pushed to it here.
            UpdateDynamicShopButtonNotificationsCount(ViewModel.UnViewedGiftCardsCount);
        }
    }
}
