/*
 * Runs the main screen. It keeps the context buttons for the current location, the stat counters,
 * and the task and notification badges, and passes event-participation changes on to the view.
 * OnPostInject does all setup in one pass. It builds the per-location button lists, fills
 * ButtonsList at once, and subscribes to location, meta-map, event, quest, gift-card and stat
 * sources. It also builds the button handler table and button states, then seeds the counters from
 * the character stats model. Clicks go through HandleButtonClick, which runs a ButtonData's
 * handler or its unavailable handler. Counters in _stats change only through SetStat, and the
 * dance-battle reward path lowers them first and restores them as fly-in animations finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Map;
using Map.Objects.Characters;
using Services;
using Services.Events;
using Services.Location;
using Services.Location.Lockers;
using Services.Network.Responses;
using Services.Notifications;
using Services.Quests;
using Services.Stats;
using DanceBattle.Services;
using Ui.Base;
using Ui.BeautySalon;
using Ui.CollectionsList;
using Ui.Customization.Interior;
using Ui.Customization.Wardrobe;
using Ui.Events;
using Ui.EventCreate;
using Ui.EventParticipants;
using Ui.Item;
using Ui.Leaderboard;
using Ui.MetaMap;
using Ui.Office;
using Ui.Profile;
using Ui.Quests;
using Ui.Settings;
using Ui.Shop;
using Ui.StartDanceBattle;
using UnityEngine;
using Utils;
using Zenject;

namespace Ui.Mainscreen
{
    public sealed class MainscreenViewModel : AViewModel
    {
        #region Injects

        /// <summary>
        /// These fields are filled by Zenject field injection, so setup that reads them is done in
        /// OnPostInject rather than in a constructor or field initializer.
        /// </summary>
        [Inject] private UiManager                       _uiManager;
        [Inject] private LocationService                 _locationService;
        [Inject] private CharacterStateService           _characterStateService;
        [Inject] private MetaMapClosedSignal             _metaMapClosedSignal;
        [Inject] private MetaMapOpenedSignal             _metaMapOpenedSignal;
        [Inject] private QuestViewedService              _questViewedService;
        [Inject] private QuestsManager                   _questsManager;
        [Inject] private ContextMessageManager           _contextMessageManager;
        [Inject] private EventManager                    _eventManager;
        [Inject] private ProxyEventManager               _proxyEventManager;
        [Inject] private MapModel                        _mapModel;
        [Inject] private ImageManager                    _imageManager;
        [Inject] private EventViewModel.EventViewModelFactory _eventViewModelFactory;
        [Inject] private ViewedEventsService             _viewedEventsService;
        [Inject] private ViewedGiftCardsService          _viewedGiftCardsService;
        [Inject] private StatFlyInAnimationFinishedSignal _statFlyInAnimationFinishedSignal;
        [Inject] private StatsFlyInAnimationService      _statsFlyInAnimationService;
        [Inject] private StatService                     _statService;
        [Inject] private CharacterStatsService           _characterStatsService;
        [Inject] private INotificationsService           _notificationsService;
        [Inject] private ICharacterAvatarImageProvider   _characterAvatarImageProvider;
        [Inject] private DanceBattleResultData           _danceBattleResultData;
        [Inject] private StatsFlyInAnimationRequaredSignal _statsFlyInAnimationRequaredSignal;
        
        #endregion

        #region Events

        /// <summary>
        /// Raised with a newly built EventViewModel when an event is joined. It is raised again
        /// after every location load while the player is still in an event.
        /// </summary>
        public event Action<EventViewModel> EventJoined;
        public event Action<EventViewModel> CurrentEventStarted;
        public event Action<EventViewModel> CurrentEventEnded;
        public event Action EventLeft;
        /// <summary>
        /// Carries the number of unviewed gift cards, the same value mirrored into the Bundle
        /// counter.
        /// </summary>
        public event Action<int> ShopNotificationsCountChanged;
        public event Action LocationLoaded;
        /// <summary>
        /// Raised by SetStat only when a counter is first set or its value actually changes.
        /// </summary>
        public event Action<ItemName, int> StatCountChanged;
        /// <summary>
        /// Raised only for counters present in _stats, either when a fly-in animation finishes or
        /// when an animated stats-model change arrives.
        /// </summary>
        public event Action<ItemName, int> StatCountChangedAnimationRequared;

        #endregion

        #region Observables

        /// <summary>
        /// Holds the context buttons for where the player is. It is replaced when a location starts
        /// loading and when the meta map opens or closes.
        /// </summary>
        public ObservedValue<List<ButtonTypesEnum>> ButtonsList { get; private set; }

        /// <summary>
        /// One shared list instance, assigned as-is each time the meta map opens.
        /// </summary>
        private readonly List<ButtonTypesEnum> _metaMapButtons = new List<ButtonTypesEnum>
        {
            ButtonTypesEnum.QuestStoryLine,
            ButtonTypesEnum.Home
        };

        #endregion

        #region Fields#
        
        /// <summary>
        /// Keyed by the location type values from LocationsList, so it can only be built after
        /// injection. Home has no entry because OnLocationStartedLoading handles it separately.
        /// </summary>
        private Dictionary<string, List<ButtonTypesEnum>> _buttonsLists;

        /// <summary>
        /// Only the eight keys seeded by InitializePlayerCharacterStatsModel exist here. Reward
        /// items whose name is not a key are dropped from the dance-battle animation.
        /// </summary>
        private Dictionary<ItemName, int> _stats = new Dictionary<ItemName, int>();

        private int _tasksCounter;

        /// <summary>
        /// Throws KeyNotFoundException for any name that has never passed through SetStat.
        /// </summary>
        public int GetStat(ItemName itemName)
        {
            return _stats[itemName];
        }

        /// <summary>
        /// A first set always raises StatCountChanged, even for 0, because the key is absent. Later
        /// sets raise it only on change: with Coin at 500, SetStat(Coin, 500) does nothing, while
        /// SetStat(Coin, 450) stores 450 and raises the event with 450.
        /// </summary>
        public void SetStat(ItemName itemName, int count)
        {
            if (_stats.ContainsKey(itemName) && count == _stats[itemName])
            {
                return;
            }
            
            _stats[itemName] = count;
            
            StatCountChanged?.Invoke(itemName, _stats[itemName]);
        }

        /// <summary>
        /// Read live from the gift-card service on every access; nothing is cached here.
        /// </summary>
        public int UnViewedGiftCardsCount
        {
            get
            {
                return _viewedGiftCardsService.Value;
            }
        }

        public event Action TasksCounterChanged;
        
        /// <summary>
        /// Fed from the viewed-quest service's Count. The setter drops repeated values, so
        /// TasksCounterChanged fires only on a real change.
        /// </summary>
        public int TasksCounter
        {
            get
            {
                return _tasksCounter;
            }

            set
            {
                if(value == _tasksCounter)
                {
                    return;
                }
                
                _tasksCounter = value;
                TasksCounterChanged?.Invoke();
            }
        }

        public event Action<int> EventsNotificationsCountChanged;
        
        /// <summary>
        /// Every read builds a new EventViewModel from the manager's current event, so two reads
        /// return different instances.
        /// </summary>
        public EventViewModel CurrentEvent
        {
            get
            {
                return _eventViewModelFactory.Create(_eventManager.CurrentEvent);
            }
        }
        
        public int UnViewedEventsCount
        {
            get
            {
                return _proxyEventManager.GetUnViewedEventsCount();
            }
        }
        
        /// <summary>
        /// Must be set by the view before the dance-battle animation runs. Otherwise every fly-in
        /// starts from the default Vector3, which is zero.
        /// </summary>
        public Vector3 DanceBattleAnimatedStatsFlyInStartPosition { get; set; }
        
        /// <summary>
        /// One observable availability flag per ButtonTypesEnum value, filled once by InitButtons
        /// and updated by RefreshButton.
        /// </summary>
        public readonly Dictionary<ButtonTypesEnum, ObservedValue<bool>> ButtonStates = new Dictionary<ButtonTypesEnum, ObservedValue<bool>>();
        
        /// <summary>
        /// Runs only when dance-battle results are pending. Each shown counter is first lowered by
        /// its reward, then raised back as its fly-in finishes. Example: Coin shows 500 and the
        /// reward is 100 coins, so the counter drops to 400 and returns to 500 when that animation
        /// ends. Experience still animates but is never lowered or raised here.
        /// </summary>
        public void RunDanceBattleFinishedStatsFlyInAnimationIfNecessary()
        {
            if (_danceBattleResultData.BattleResultsData != null)
            {
                List<ItemViewModel> resultItems = _danceBattleResultData.BattleResultsData.Rewards.ToItemViewModels();

                // Rating is added as a reward item only when positive, so a zero or negative
                // rating change gets no fly-in.
                if (_danceBattleResultData.BattleResultsData.Rating > 0)
                {
                    resultItems.Add(new ItemViewModel(ItemName.Rating, _danceBattleResultData.BattleResultsData.Rating));
                }

                // Only the counters this screen shows fly in; a reward with no counter here, such as
                // an item, is left out.
                resultItems.RemoveAll(it => !_stats.ContainsKey(it.ItemName));

                foreach (ItemViewModel itemViewModel in resultItems)
                {
                    // Experience is skipped so its counter is not rewound; the matching callback
                    // below also leaves it alone, keeping the pair balanced.
                    if (itemViewModel.ItemName != ItemName.Experience)
                    {
                        SetStat(itemViewModel.ItemName, GetStat(itemViewModel.ItemName) - itemViewModel.Count);
                    }
                }

                {
                    // All parameters are built before any signal fires, so every counter is
                    // already lowered when the first animation starts.
                    List<StatsAnimationParameters> animationParametersList = new List<StatsAnimationParameters>();

                    foreach (ItemViewModel itemViewModel in resultItems)
                    {
                        // The completion callback captures this per-item local and reads the
                        // item's name and count when the animation ends.
                        ItemViewModel bufferItemViewModel = itemViewModel;

                        animationParametersList.Add(new StatsAnimationParameters(itemViewModel.ItemName,
                                                                                 itemViewModel.Count,
                                                                                 DanceBattleAnimatedStatsFlyInStartPosition,
                                                                                 null,
                                                                                 () => {
                                                                                           // Adds the reward back onto whatever the counter
                                                                                           // holds at that moment. If the counter was reset in
                                                                                           // between, for example by a stats-model change, the
                                                                                           // result is that value plus the reward.
                                                                                           if (bufferItemViewModel.ItemName != ItemName.Experience)
                                                                                           {
                                                                                               SetStat(bufferItemViewModel.ItemName, GetStat(bufferItemViewModel.ItemName) + bufferItemViewModel.Count);
                                                                                           }
                                                                                       }));
                    }

                    foreach (StatsAnimationParameters animationParameters in animationParametersList)
                    {
                        _statsFlyInAnimationRequaredSignal.Fire(animationParameters);
                    }

                    // Clearing the results makes a second call a no-op, so the same rewards never
                    // animate twice.
                    _danceBattleResultData.BattleResultsData = null;
                }
            }
        }

        #endregion

        protected override void OnPostInject()
        {
            // Each non-home location gets its own button plus Home. The keys come from
            // LocationsList, so this runs only once the location service is injected.
            _buttonsLists = new Dictionary<string, List<ButtonTypesEnum>>
            {
                {
                    _locationService.LocationsList.Beauty, new List<ButtonTypesEnum>
                    {
                        ButtonTypesEnum.AppearanceEdit,
                        ButtonTypesEnum.Home
                    }
                },
                {
                    _locationService.LocationsList.Club, new List<ButtonTypesEnum>
                    {
                        ButtonTypesEnum.Vip,
                        ButtonTypesEnum.Home
                    }
                },
                {
                    _locationService.LocationsList.Office, new List<ButtonTypesEnum>
                    {
                        ButtonTypesEnum.Office,
                        ButtonTypesEnum.Home
                    }
                },
                {
                    _locationService.LocationsList.Shop, new List<ButtonTypesEnum>
                    {
                        ButtonTypesEnum.Shop,
                        ButtonTypesEnum.Home
                    }
                },
                {
                    _locationService.LocationsList.Residential, new List<ButtonTypesEnum>
                    {
                        ButtonTypesEnum.Garage,
                        ButtonTypesEnum.Home
                    }
                },
                {
                    _locationService.LocationsList.Entertainment, new List<ButtonTypesEnum>
                    {
                        ButtonTypesEnum.Club,
                        ButtonTypesEnum.Home
                    }
                },
                {
                    _locationService.LocationsList.Gambling, new List<ButtonTypesEnum>
                    {
                        ButtonTypesEnum.Casino,
                        ButtonTypesEnum.Home
                    }
                }
            };

            // Starts empty so the next line can assign the current location's buttons.
            ButtonsList = new ObservedValue<List<ButtonTypesEnum>>(new List<ButtonTypesEnum>());

            // Runs the loading handler once up front, so ButtonsList matches the current location
            // before any loading event arrives.
            OnLocationStartedLoading();

            _locationService.LocationStartedLoading += OnLocationStartedLoading;
            _locationService.LocationLoaded         += OnLocationLoaded;
            _metaMapOpenedSignal                    += OnMetaMapOpened;
            // Closing the meta map reuses the loading handler to swap the meta-map buttons back to
            // the current location's set.
            _metaMapClosedSignal                    += OnLocationStartedLoading;

            _eventManager.EventJoined += OnEventJoined;
            _eventManager.CurrentEventStarted += OnCurrentEventStarted;
            _eventManager.CurrentEventEnded += OnCurrentEventEnded;
            _eventManager.CurrentEventLeft += OnCurrentEventLeft;

            _proxyEventManager.Refiltered += OnRefiltered;
            
            _viewedEventsService.EventMarkedAsViewed += OnEventMarkedAsViewed;
            _questViewedService.CountChanged += OnNewQuestsCounterChaged;

            // Pushes the current gift-card count to any listener already attached; later changes
            // arrive through the subscription below.
            ShopNotificationsCountChanged?.Invoke(_viewedGiftCardsService.Value);
            _viewedGiftCardsService.UnviewedGiftCardsCountChanged += OnUnviewedGiftCardsCountChanged;

            // Seeds TasksCounter from the quest service now rather than waiting for its first
            // CountChanged.
            OnNewQuestsCounterChaged();
            
            _uiManager.ShowChat();
            
            // Builds _buttonHandlers and ButtonStates. HandleButtonClick and RefreshButton index
            // both, so they must not run before this point.
            InitButtons();
            
            // Seeds _stats. GetStat throws for any counter until this has run.
            InitializePlayerCharacterStatsModel(_characterStateService.CharacterStatsModel);
            _statsFlyInAnimationService.PlayerCharacterStatsModelChanged += OnPlayerCharacterStatsModelChanged;

            _statFlyInAnimationFinishedSignal += OnStatFlyInAnimationFinishedSignal;
        }
        
        /// <summary>
        /// One change updates both the Bundle counter and the shop badge, keeping them equal.
        /// </summary>
        private void OnUnviewedGiftCardsCountChanged(int count)
        {
            SetStat(ItemName.Bundle, count);
            ShopNotificationsCountChanged?.Invoke(count);
        }

        /// <summary>
        /// Recomputes the whole unviewed count rather than decrementing, so the id is not used.
        /// </summary>
        private void OnEventMarkedAsViewed(int eventId)
        {
            EventsNotificationsCountChanged?.Invoke(_proxyEventManager.GetUnViewedEventsCount());
        }

        /// <summary>
        /// While the player is in an event this handler is detached, so refiltering does not change
        /// the badge then.
        /// </summary>
        private void OnRefiltered()
        {
            EventsNotificationsCountChanged?.Invoke(_proxyEventManager.GetUnViewedEventsCount());
        }

        private void OnMetaMapOpened()
        {
            ButtonsList.Value = _metaMapButtons;
        }

        /// <summary>
        /// Own home shows ClothesEdit and InteriorEdit. Someone else's home shows Follow and Home.
        /// Any other location type is looked up in _buttonsLists.
        /// </summary>
        private void OnLocationStartedLoading()
        {
            if (_locationService.CurrentLocationSpecifier.Type == _locationService.LocationsList.Home)
            {
                ButtonsList.Value = _locationService.IsOwnHomeLocation ? new List<ButtonTypesEnum>{ButtonTypesEnum.ClothesEdit, ButtonTypesEnum.InteriorEdit} : new List<ButtonTypesEnum>{ButtonTypesEnum.Follow, ButtonTypesEnum.Home};
                return;
            }

            List<ButtonTypesEnum> buttons;
            
            if (_buttonsLists.TryGetValue(_locationService.CurrentLocationSpecifier.Type, out buttons))
            {
                ButtonsList.Value = buttons;
            }
            else
            {
                // An unmapped location only logs, and ButtonsList keeps whatever it held before.
                Debug.LogError("Missing buttons for location");
            }
        }
        
        /// <summary>
        /// Re-raises EventJoined after each load while in an event, so a freshly loaded location
        /// still shows the current event.
        /// </summary>
        private void OnLocationLoaded()
        {
            if (_eventManager.InEvent)
            {
                EventJoined?.Invoke(_eventViewModelFactory.Create(_eventManager.CurrentEvent));
            }

            // A home whose id differs from the player's character id counts as a visit. The
            // notification shows the host's name and avatar, both looked up by that location id.
            if (_locationService.CurrentLocationSpecifier.Type == _locationService.LocationsList.Home &&
                _locationService.CurrentLocationSpecifier.Id != _characterStateService.CharacterId)
            {
                NotificationShowOptions notification =
                    new NotificationShowOptions(NotificationType.Basic, Color.gray, "notification_guest_visiting",
                                                _characterStatsService.GetCharacterStats(_locationService
.CurrentLocationSpecifier.Id)
.Name, _characterAvatarImageProvider.GetAvatar(_locationService
.CurrentLocationSpecifier.Id), NotificationShowOptions.IconModeEnum.Avatar);
                _notificationsService.ShowNotification(notification);
            }

            LocationLoaded?.Invoke();
        }

        /// <summary>
        /// Zeroes the events badge and detaches from Refiltered while in an event.
        /// OnCurrentEventLeft restores both, so the two must stay paired.
        /// </summary>
        private void OnEventJoined(GetEventsResponse.Event joinedEvent)
        {
            EventsNotificationsCountChanged?.Invoke(0);
            _proxyEventManager.Refiltered -= OnRefiltered;
            EventJoined?.Invoke(_eventViewModelFactory.Create(joinedEvent));
        }

        private void OnCurrentEventStarted(GetEventsResponse.Event currentEvent)
        {
            CurrentEventStarted?.Invoke(_eventViewModelFactory.Create(currentEvent));
        }

        private void OnCurrentEventEnded(GetEventsResponse.Event currentEvent)
        {
            CurrentEventEnded?.Invoke(_eventViewModelFactory.Create(currentEvent));
        }

        /// <summary>
        /// Publishes the real unviewed count again and re-attaches Refiltered, undoing
        /// OnEventJoined.
        /// </summary>
        private void OnCurrentEventLeft()
        {
            EventsNotificationsCountChanged?.Invoke(_proxyEventManager.GetUnViewedEventsCount());
            _proxyEventManager.Refiltered += OnRefiltered;
            EventLeft?.Invoke();
        }
        
        /// <summary>
        /// Bundle is taken from the gift-card service rather than the stats model, matching
        /// OnUnviewedGiftCardsCountChanged.
        /// </summary>
        private void InitializePlayerCharacterStatsModel(PlayerCharacterStatsModel characterStatsModel)
        {
            SetStat(ItemName.Level, characterStatsModel.Level);
            SetStat(ItemName.Experience, characterStatsModel.LevelProgress);
            SetStat(ItemName.Charisma, characterStatsModel.Charisma);
            SetStat(ItemName.Coin, characterStatsModel.Coins);
            SetStat(ItemName.Buck, characterStatsModel.Bucks);
            SetStat(ItemName.Recyclate, characterStatsModel.Recyclates);
            SetStat(ItemName.Bundle, _viewedGiftCardsService.Value);
            SetStat(ItemName.Rating, characterStatsModel.Rating);
        }

        /// <summary>
        /// Both branches store the new value. The animated branch additionally raises
        /// StatCountChangedAnimationRequared through the same path as a finished fly-in.
        /// </summary>
        private void OnPlayerCharacterStatsModelChanged(ItemName itemName, int count, bool withAnimation)
        {
            if (!withAnimation)
            {
                SetStat(itemName, count);
            }
            else
            {
                SetStat(itemName, count);
                OnStatFlyInAnimationFinishedSignal(itemName, count);
            } 
        }
        
        /// <summary>
        /// Names without a counter on this screen are ignored, so listeners receive only the eight
        /// tracked stats.
        /// </summary>
        private void OnStatFlyInAnimationFinishedSignal(ItemName itemName, int count)
        {
            if (!_stats.ContainsKey(itemName))
            {
                return;
            }
            
            StatCountChangedAnimationRequared?.Invoke(itemName, count);
        }
        
        private void OnNewQuestsCounterChaged()
        {
            TasksCounter = _questViewedService.Count;
        }
        
        /// <summary>
        /// Both closing and destruction unsubscribe, so the same handler set may be removed twice.
        /// </summary>
        protected override void OnBeforeViewClosed()
        {
            Unsubscribe();
        }

        public void OnBeforeViewDestroyed()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Removes the handlers attached in OnPostInject. Subscriptions made by
        /// SubscribeForButtonStates are not among them.
        /// </summary>
        private void Unsubscribe()
        {
            _locationService.LocationStartedLoading -= OnLocationStartedLoading;
            _locationService.LocationLoaded         -= OnLocationLoaded;
            _metaMapOpenedSignal                    -= OnMetaMapOpened;
            _metaMapClosedSignal                    -= OnLocationStartedLoading;

            _eventManager.EventJoined -= OnEventJoined;
            _eventManager.CurrentEventStarted -= OnCurrentEventStarted;
            _eventManager.CurrentEventEnded -= OnCurrentEventEnded;
            _eventManager.CurrentEventLeft -= OnCurrentEventLeft;
            _proxyEventManager.Refiltered -= OnRefiltered;
            
            _viewedEventsService.EventMarkedAsViewed -= OnEventMarkedAsViewed;
            _questViewedService.CountChanged -= OnNewQuestsCounterChaged;
            _viewedGiftCardsService.UnviewedGiftCardsCountChanged -= OnUnviewedGiftCardsCountChanged;
            
            _statsFlyInAnimationService.PlayerCharacterStatsModelChanged -= OnPlayerCharacterStatsModelChanged;

            _statFlyInAnimationFinishedSignal -= OnStatFlyInAnimationFinishedSignal;
        }
        
        #region Press button handlers
        public bool InEvent => _eventManager.InEvent;
        
        /// <summary>
        /// InitMaps must run first, because GetButtonState below indexes _buttonHandlers for each
        /// enum value.
        /// </summary>
        private void InitButtons()
        {
            InitMaps();
            SubscribeForButtonStates();
            
            foreach (var enumElement in Enum.GetValues(typeof(ButtonTypesEnum)))
            {
                ButtonTypesEnum button = (ButtonTypesEnum) enumElement;
                
                // Add throws ArgumentException on a duplicate key, so InitButtons can run only
                // once per instance.
                ButtonStates.Add(button, new ObservedValue<bool>(GetButtonState(button)));
            }
        }
        
        /// <summary>
        /// StateChecker decides whether a click runs Handler or UnavaliableHandler; it is also what
        /// ButtonStates mirrors.
        /// </summary>
        private class ButtonData
        {
            public readonly Func<bool> StateChecker;
            public readonly Action UnavaliableHandler;
            public readonly Action Handler;

            public ButtonData(Action handler,
                              Func<bool> stateChecker,
                              Action unavaliableHandler)
            {
                Handler = handler;
                StateChecker = stateChecker;
                UnavaliableHandler = unavaliableHandler;
            }

            /// <summary>
            /// A button built this way is always available and its unavailable handler does
            /// nothing.
            /// </summary>
            public ButtonData(Action handler)
            {
                Handler = handler;
                StateChecker = () => true;
                UnavaliableHandler = () => { };
            }
        }

        private Dictionary<ButtonTypesEnum, ButtonData> _buttonHandlers;

        private void InitMaps()
        {
            // Every ButtonTypesEnum value needs an entry here, or InitButtons throws
            // KeyNotFoundException. Entries with a checker of () => false can never be available,
            // so a click only shows their notice. Home is available only while no home locker is
            // blocking. InteriorEdit needs an empty location and no event at the player's home.
            // Quests needs at least one quest.
            _buttonHandlers = new Dictionary<ButtonTypesEnum, ButtonData>
            {
                {
                    ButtonTypesEnum.Home,
                    new ButtonData(GoHome, () => HomeLocationLocker == null, () => { _contextMessageManager.ShowNeutral("notice_tutorial_home_button", HomeLocationLocker.NoticeObjects); })
                },
                {
                    ButtonTypesEnum.InteriorEdit,
                    new ButtonData(() => _uiManager.ShowCustomization<InteriorView>(),
                                   () => !IsSomeoneExceptMeStayInMyHomeLocation && !IsEventExistInMyHomeLocation,
                                   OnRoomCustomizationUnavaliable)
                },
                {
                    ButtonTypesEnum.ClothesEdit,
                    new ButtonData(() => _uiManager.ShowCustomization<WardrobeView>())
                },
                {
                    ButtonTypesEnum.AppearanceEdit,
                    new ButtonData(() => _uiManager.ShowCustomization<BeautySalonView>
                                       ())
                },
                {
                    ButtonTypesEnum.PlayersList,
                    new ButtonData(() => {})
                },
                {
                    ButtonTypesEnum.Events,
                    new ButtonData(OnEventsButtonClick)
                },
                {
                    ButtonTypesEnum.Office,
                    new ButtonData(() => _uiManager.ShowWindow<OfficeView>())
                },
                {
                    ButtonTypesEnum.Shop,
                    new ButtonData(() => _uiManager.ShowWindow<ShopView>(new ShopViewOptions(ShopType.Shop, OfferType.Sets)))
                },
                {
                    ButtonTypesEnum.Vip,
                    new ButtonData(() => { }, () => false, () => { _contextMessageManager.ShowNeutral("notice_location_coming_soon"); })
                },
                {
                    ButtonTypesEnum.QuestStoryLine,
                    new ButtonData(() => { }, () => false, () => { _contextMessageManager.ShowNeutral("notice_unavailable_mechanic_story_viewer"); })
                },
                {
                    ButtonTypesEnum.Follow,
                    new ButtonData(() => { }, () => false, () => { _contextMessageManager.ShowNeutral("notice_unavailable_mechanic_friends"); })
                },
                {
                    ButtonTypesEnum.Garage,
                    new ButtonData(() => { }, () => false, () => { _contextMessageManager.ShowNeutral("notice_location_coming_soon"); })
                },
                {
                    ButtonTypesEnum.Club,
                    new ButtonData(() => _locationService.SwitchLocation(new LocationSpecifier(_locationService.LocationsList.Club, 0)))
                },
                {
                    ButtonTypesEnum.Casino,
                    new ButtonData(() => { }, () => false, () => { _contextMessageManager.ShowNeutral("notice_location_coming_soon"); })
                },
                {
                    ButtonTypesEnum.Profile,
                    new ButtonData(OnAvatarButtonClick)
                },
                {
                    ButtonTypesEnum.LeaderBoard,
                    new ButtonData(() => _uiManager.ShowWindow<LeaderboardView>(UiManager.ShowWindowMode.CloseOther))
                },
                {
                    ButtonTypesEnum.Acheavments,
                    new ButtonData(() => { }, () => false, () => _contextMessageManager.ShowNeutral("notice_unavailable_mechanic_achievements"))
                },
                {
                    ButtonTypesEnum.Settings,
                    new ButtonData(() => _uiManager.ShowWindow<SettingsView>(UiManager.ShowWindowMode.CloseOther))
                },
                {
                    ButtonTypesEnum.Map,
                    new ButtonData(OnMapButtonClick)
                },
                {
                    ButtonTypesEnum.Coins,
                    new ButtonData(() => _uiManager.ShowWindow<OfficeView>())
                },
                {
                    ButtonTypesEnum.Bucks,
                    new ButtonData(() => _uiManager.ShowWindow<ShopView>(new ShopViewOptions(ShopType.Shop, OfferType.Bucks)))
                },
                {
                    ButtonTypesEnum.Quests,
                    new ButtonData(() => _uiManager.ShowWindow<QuestsView>(),
                                   () => _questsManager.Quests.Any(),
                                   () => _contextMessageManager.ShowNeutral("notice_no_available_quests"))
                },
                {
                    ButtonTypesEnum.Collections,
                    new ButtonData(() => _uiManager.ShowWindow<CollectionsListView>())
                },
                {
                    ButtonTypesEnum.DanceBattle,
                    new ButtonData(OnDanceBattleButtonClick)
                },
                {
                    ButtonTypesEnum.News,
                    new ButtonData(() => { }, () => false, () => _contextMessageManager.ShowNeutral("notice_unavailable_mechanic_news"))
                },
                {
                    ButtonTypesEnum.BundleLimit,
                    new ButtonData(() => _uiManager.ShowWindow<ShopView>(new ShopViewOptions(ShopType.Shop, OfferType.Sets, null)))
                },
                {
                    ButtonTypesEnum.Charisma,
                    new ButtonData(() => _uiManager.ShowWindow<CollectionsListView>())
                },
                {
                    ButtonTypesEnum.Recycles,
                    new ButtonData(() => _uiManager.ShowWindow<CollectionsListView>())
                }
            };
        }

        /// <summary>
        /// Each of these sources affects a checker in the table: quest changes affect Home and
        /// Quests, while avatar and event changes affect InteriorEdit.
        /// </summary>
        private void SubscribeForButtonStates()
        {
            _questsManager.QuestRemoved += QuestsManagerOnQuestRemoved;
            _questsManager.QuestAdded += QuestsManagerOnQuestAdded;
            _questsManager.QuestPassed += QuestsManagerOnQuestPassed;
            _mapModel.AvatarAdded += MapModelOnAvatarAdded;
            _mapModel.AvatarRemoved += MapModelOnAvatarRemoved;

            _eventManager.CurrentEventLeft += EventManagerOnCurrentEventLeft;
            _eventManager.EventJoined += EventManagerOnEventJoined;
        }

        /// <summary>
        /// Availability is checked again at click time instead of trusting ButtonStates, so a stale
        /// flag cannot run a blocked handler. An enum value without a table entry throws
        /// KeyNotFoundException.
        /// </summary>
        public void HandleButtonClick(ButtonTypesEnum button)
        {
            ButtonData data = _buttonHandlers[button];

            if (!data.StateChecker())
            {
                data.UnavaliableHandler();
            }
            else
            {
                data.Handler();
            }
        }

        /// <summary>
        /// Inside the player's own home the button toggles the city map; anywhere else, including
        /// another player's home, it switches to the player's own home.
        /// </summary>
        public void GoHome()
        {
            if (_locationService.CurrentLocationSpecifier.Type == _locationService.LocationsList.Home &&
                _locationService.CurrentLocationSpecifier.Id == _characterStateService.CharacterId)
            {
                _uiManager.ToggleCityMap();
            }
            else
            {
                _locationService.SwitchLocation(new LocationSpecifier(_locationService.LocationsList.Home,
                                                                      _characterStateService.CharacterId));
            }
        }

        /// <summary>
        /// Evaluated fresh on every access, so the Home notice shows the locker blocking at click
        /// time, not at setup time.
        /// </summary>
        private ALocationLocker HomeLocationLocker
        {
            get
            {
                LocationMetaData locationMetaData = _locationService.GetLocationMetaData(_locationService.LocationsList.Home);
                // Lockers are sorted by ascending Priority and the first unavailable one wins.
                // Example: with priorities 1 available, 2 unavailable and 3 unavailable, the
                // locker with priority 2 is returned. Null means nothing blocks.
                ALocationLocker locationLocker = locationMetaData.Lockers.OrderBy(it => it.Priority).FirstOrDefault(it => !it.IsAvaliable);

                return locationLocker;
            }
        }

        /// <summary>
        /// The two checks are independent, so both notices can appear from one click.
        /// </summary>
        public void OnRoomCustomizationUnavaliable()
        {
            if (IsSomeoneExceptMeStayInMyHomeLocation)
            {
                _contextMessageManager.ShowNeutral("notice_guest_in_house");
            }

            if (IsEventExistInMyHomeLocation)
            {
                _contextMessageManager.ShowNeutral("notice_event_in_house");
            }
        }

        /// <summary>
        /// Counts players in the current location minus the player: 1 gives false, 2 or more gives
        /// true.
        /// </summary>
        public bool IsSomeoneExceptMeStayInMyHomeLocation
        {
            get
            {
                return _mapModel.CountOfPlayersInCurrentLocation - 1 > 0;
            }
        }

        /// <summary>
        /// True when any known event has a location id equal to the player's character id.
        /// </summary>
        public bool IsEventExistInMyHomeLocation
        {
            get
            {
                bool effect = _eventManager.Events.Any(x => x.loc_id == _characterStateService.CharacterId);
                return effect;
            }
        }

        /// <summary>
        /// While in an event the participants window opens instead of the events list.
        /// </summary>
        public void OnEventsButtonClick()
        {
            if (_eventManager.InEvent)
            {
                _uiManager.ShowWindow<EventParticipantsView>();
                return ;
            }
            
            _uiManager.ShowWindow<EventsView>();
        }

        /// <summary>
        /// Opens the player's own profile and closes other windows.
        /// </summary>
        public void OnAvatarButtonClick()
        {
            ProfileViewOptions options = new ProfileViewOptions(_characterStateService.CharacterId);
            _uiManager.ShowWindow<ProfileView>(UiManager.ShowWindowMode.CloseOther, options);
        }

        /// <summary>
        /// The click is tracked before the map toggles.
        /// </summary>
        public void OnMapButtonClick()
        {
            _statService.TrackMainScreenElementClick(MainScreenElement.MapButton);
            
            _uiManager.ToggleCityMap();
        }
        
        private void OnDanceBattleButtonClick()
        {
            _uiManager.ShowWindow<StartDanceBattleView>();
        }
        
        /// <summary>
        /// A passed quest refreshes both Home and Quests availability.
        /// </summary>
        private void QuestsManagerOnQuestPassed(Quest quest)
        {
            RefreshButton(ButtonTypesEnum.Home);
            RefreshButton(ButtonTypesEnum.Quests);
        }

        private void EventManagerOnEventJoined(GetEventsResponse.Event @event)
        {
            RefreshButton(ButtonTypesEnum.InteriorEdit);
        }

        private void EventManagerOnCurrentEventLeft()
        {
            RefreshButton(ButtonTypesEnum.InteriorEdit);
        }

        private void MapModelOnAvatarRemoved(ACharacterViewModel aCharacterViewModel)
        {
            RefreshButton(ButtonTypesEnum.InteriorEdit);
        }

        private void MapModelOnAvatarAdded(ACharacterViewModel aCharacterViewModel)
        {
            RefreshButton(ButtonTypesEnum.InteriorEdit);
        }

        private void QuestsManagerOnQuestAdded(Quest quest)
        {
            RefreshButton(ButtonTypesEnum.Quests);
        }

        private void QuestsManagerOnQuestRemoved(Quest quest)
        {
            RefreshButton(ButtonTypesEnum.Quests);
        }

        /// <summary>
        /// Re-runs the button's checker and pushes the result to its observable flag.
        /// </summary>
        private void RefreshButton(ButtonTypesEnum button)
        {
            ButtonStates[button].Value = GetButtonState(button);
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for a button without a table entry.
        /// </summary>
        private bool GetButtonState(ButtonTypesEnum button)
        {
            return _buttonHandlers[button].StateChecker();
        }
        #endregion
    }
}
