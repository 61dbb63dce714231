/*
 * Backs an event-creation screen. It holds the player's choices (member type, event type,
 * duration, capacity, required level, location, VIP and boost flags), derives the options for each
 * choice from the pricing definition held by EventManager, and computes the coin and bucks prices.
 * Every setter raises EventCreateParametersChanged, so the view can re-read the option lists and
 * costs after any change. Init picks the first entry of each list in a fixed order, because
 * durations and locations depend on the event type chosen before them. TryToCreateEvent checks the
 * name and the charisma requirement, fires a signal, and hands all choices with freshly computed
 * prices to EventManager.CreateEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Services;
using Services.Events;
using Services.Localization;
using Services.Location;
using Services.Network.Responses;
using Services.Quests.StageCheckers;
using Ui.Base;
using Ui.Events;
using Ui.Item;
using Ui.Mainscreen;
using UnityEngine;
using Utils;
using Zenject;

namespace Ui.EventCreate
{
    public class EventCreateViewModel : AViewModel
    {
        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without a null check
        /// even when nothing has subscribed.
        /// </summary>
        public event Action EventCreateParametersChanged = () => { };

        public event Action CloseRequared = () => { };

        private readonly EventManager _eventManager;

        private readonly CharacterStateService _characterStateService;

        [Inject] private ContextMessageManager _contextMessageManager;

        [Inject] private LocationService _locationService;

        [Inject] private ILocalizationService _localizationService;

        [Inject] private UiManager _uiManager;

        [Inject] private TriedToCreateEventSignal _triedToCreateEventSignal;

        [Inject] private ImageManager _imageManager;

        private bool _vip;

        private bool _boosted;

        private EventMembersType _selectedEventMembersType;

        private string _selectedEventType;

        /// <summary>
        /// Stays TimeSpan.Zero until Init finds at least one duration for the chosen event type.
        /// </summary>
        private TimeSpan _selectedDuration;

        private int _selectedCapacity;

        private int _selectedRequiredLevel;

        private string _selectedLocation;

        /// <summary>
        /// Coin prices are rounded up to a multiple of this step, so a raw 1234 becomes 1250.
        /// </summary>
        private const int SOFT_CURRENCY_ROUNDING_STEP = 50;

        [Inject]
        public EventCreateViewModel(CharacterStateService characterStateService, EventManager eventManager)
        {
            _characterStateService = characterStateService;
            _eventManager = eventManager;

            // Init reads only the two constructor-supplied services, because Zenject fills the
            // [Inject] fields after the constructor has run.
            Init();
        }

        /// <summary>
        /// A plain field, so editing the name does not raise EventCreateParametersChanged.
        /// </summary>
        public string SelectedEventName = string.Empty;

        public int CoinsCost
        {
            get
            {
                // The price is 0 until both a location and an event type are chosen; Init can
                // leave the location null when the first event type lists no locations.
                if (SelectedLocation == null || SelectedEventType == null)
                {
                    return 0;
                }

                var eventTypePrice =
                    _eventManager.EventPriceDefinition.event_types.Find(x => x.type == SelectedEventType);
                var memberTypePrice  =
                    _eventManager.EventPriceDefinition.member_types.Find(
                        x => x.type == SelectedEventMembersType.GetStringValue());

                var eventTypeSoftPrice = eventTypePrice.soft_price;
                var memberTypeMultiplier =  memberTypePrice.multiplier;

                // The duration is matched in whole minutes, mirroring how Durations builds its
                // TimeSpans from the same time_price entries.
                var durationMultiplier = eventTypePrice.time_price
                    .Find(x => x.duration == (int) SelectedDuration.TotalMinutes).multiplier;

                // Dividing by the player's level scales the gap between player and required level,
                // then the required level plus 2 is added. With player level 10 and required level
                // 5 this gives 5/10 + 5 + 2 = 7.5.
                double levelDifference = (double)(_characterStateService.CharacterStatsModel.Level - SelectedRequiredLevel) / _characterStateService.CharacterStatsModel.Level +
                                         SelectedRequiredLevel + 2;

                // Arctangent flattens the value toward π/2 as it grows, so 7.5 gives about 1.438 -
                // 0.5 = 0.938 after rounding to three places.
                var levelMultiplier = Math.Atan(levelDifference) - 0.5;
                levelMultiplier = Math.Round(levelMultiplier, 3);

                var locationMultiplier = eventTypePrice.loc_multiplier.Find(x => x.type == SelectedLocation).multiplier;

                // Grows roughly linearly with the player's level, offset by an arctangent term. At
                // level 10 it is 3.333 + 1.8 - atan(10.1) ≈ 3.661, which rounds to 3.66.
                double userLevelMultiplier =
                    _characterStateService.CharacterStatsModel.Level / 3f + 1.8 -
                    Math.Atan(_characterStateService.CharacterStatsModel.Level + 0.1);

                userLevelMultiplier = Math.Round(userLevelMultiplier, 2);

                // All factors are multiplied per seat and by the chosen capacity. The product is
                // rounded to the nearest integer before being rounded up to the step below.
                int currenciesSoftCost = (int) Math.Round(eventTypeSoftPrice * memberTypeMultiplier *
                             durationMultiplier * levelMultiplier * locationMultiplier *
                             userLevelMultiplier * SelectedCapacity);

                // Ceiling division lifts the cost to the next multiple of the step. 1250 stays
                // 1250, 1251 becomes 1300, and 0 stays 0.
                currenciesSoftCost = (int) Math.Ceiling((double) currenciesSoftCost / SOFT_CURRENCY_ROUNDING_STEP) *
                                     SOFT_CURRENCY_ROUNDING_STEP;

                // Logs the final price together with each factor that produced it.
                Debug.Log(
                string.Format("СПС[{0}] = СТС[{1}] * МТУ[{2}] * МДС[{3}] * МУС[{4}] * МТЛ[{5}] * МУИ[{6}]",
                currenciesSoftCost, eventTypeSoftPrice, memberTypeMultiplier,
                    durationMultiplier, levelMultiplier, locationMultiplier,
                    userLevelMultiplier));
                return currenciesSoftCost;
            }
        }

        public int BucksCost
        {
            get
            {
                // Bucks are a flat charge for boosting plus a per-seat VIP charge. For example, a
                // boost of 10 and a VIP price of 2 with 20 seats gives 10 + 40 = 50.
                var currenciesHardCost = 0;
                // Returns 0 until a location and an event type are chosen, even if Boosted is set.
                if (SelectedLocation == null || SelectedEventType == null)
                {
                    return currenciesHardCost;
                }

                if (Boosted)
                {
                    currenciesHardCost += _eventManager.EventPriceDefinition.boosted;
                }
                if (Vip)
                {
                    var eventTypePrice =
                        _eventManager.EventPriceDefinition.event_types.Find(x => x.type == SelectedEventType);
                    currenciesHardCost += eventTypePrice.vip * SelectedCapacity;
                }

                return currenciesHardCost;
            }
        }

        /// <summary>
        /// The audience string sent with the create request.
        /// </summary>
        private string VipStringValue => Vip ? "vip" : "all";

        public bool Vip
        {
            get { return _vip; }
            set
            {
                _vip = value;
                EventCreateParametersChanged();
            }
        }

        public bool Boosted
        {
            get { return _boosted; }
            set
            {
                _boosted = value;
                EventCreateParametersChanged();
            }
        }

        public List<EventMembersType> EventMembersTypes
        {
            get
            {
                // Maps each enum value's string form back to the value. ToDictionary throws if two
                // values share a string, and the indexer throws for a pricing type with no
                // matching enum value.
                var stringsValues = EnumExtension.GetValues<EventMembersType>().ToDictionary(value => value.GetStringValue());
                // The list keeps the order of member_types in the pricing definition.
                return _eventManager.EventPriceDefinition.member_types.Select(
                    response => stringsValues[response.type]).ToList();
            }
        }

        public List<int> IndexesOfAvailableEventTypes
        {
            get
            {
                var indexes = new List<int>();
                // AvailableEventTypes is rebuilt for every element tested. For All = [a, b, c] and
                // Available = [c, a], the result is [0, 2], ordered by AllEventTypes.
                var availableAndAllEventTypesAreSame = AllEventTypes.FindAll(x => AvailableEventTypes.Any(y => x == y));
                indexes = availableAndAllEventTypesAreSame.ConvertAll(availableEventTypeViewModel =>
                {
                    // IndexOf returns the first match, so duplicate type names map to the same
                    // index.
                    return AllEventTypes.IndexOf(availableEventTypeViewModel);
                });

                return indexes;
            }
        }

        public List<string> AllEventTypes
        {
            get
            {
                var names = new List<string>();
                var eventTypePrices = _eventManager.EventPriceDefinition.event_types;
                names = eventTypePrices.ConvertAll(eventTypePrice =>
                {
                    return eventTypePrice.type;
                });

                return names;
            }
        }

        public List<string> AvailableEventTypes
        {
            get
            {
                var names = new List<string>();
                // With no location chosen the list is empty; Init relies on this to fall back to
                // AllEventTypes.
                if (SelectedLocation == null)
                {
                    return names;
                }

                var eventTypePrices = _eventManager.EventPriceDefinition.event_types;
                // Keeps the event types that price the selected location, in pricing-definition
                // order.
                var matchedResponses = eventTypePrices
                    .Where(eventTypePrice => eventTypePrice.loc_multiplier
                        .Any(locationPriceMultiplier => locationPriceMultiplier.type == SelectedLocation));
                names = matchedResponses.Select(response => response.type).ToList();

                return names;
            }
        }

        public List<int> Capacity
        {
            get
            {
                var capacity = new List<int>();
                if (SelectedLocation == null || SelectedEventType == null)
                {
                    return capacity;
                }

                var eventTypePrice =
                    _eventManager.EventPriceDefinition.event_types.Find(x => x.type == SelectedEventType);
                // Takes the seat options listed under the selected location for this event type.
                // First throws if the type has no seats entry for that location.
                capacity = eventTypePrice.seats.First(x => x.Key == SelectedLocation).Value;

                return capacity;
            }
        }

        public List<TimeSpan> Durations
        {
            get
            {
                var durations = new List<TimeSpan>();
                if (SelectedEventType == null)
                {
                    return durations;
                }

                var eventTypePrice =
                    _eventManager.EventPriceDefinition.event_types.Find(x => x.type == SelectedEventType);
                durations =
                    eventTypePrice.time_price.Select(durationResponse => TimeSpan.FromMinutes(durationResponse.duration))
                        .ToList();

                return durations;
            }
        }

        public List<int> RequiredLevels
        {
            get
            {
                var requiredLevels = new List<int>();
                // Walks from the definition's minimum level up to the player's level, inclusive.
                // For a limit of 3 and player level 17 the result is [3, 5, 10, 15, 17]. If the
                // limit exceeds the player's level, the list is empty.
                for (var i = _eventManager.EventPriceDefinition.level_limit;
                    i <= _characterStateService.CharacterStatsModel.Level;
                    i++)
                {
                    if (i == _eventManager.EventPriceDefinition.level_limit ||
                        i == _characterStateService.CharacterStatsModel.Level)
                    {
                        requiredLevels.Add(i);
                        // The continue stops an endpoint that is also a multiple of 5, or a limit
                        // equal to the player level, from being added twice.
                        continue;
                    }

                    if (i % 5 == 0)
                    {
                        requiredLevels.Add(i);
                    }
                }

                return requiredLevels;
            }
        }

        public List<int> IndexesOfAvailableLocations
        {
            get
            {
                var indexes = new List<int>();
                // Same index mapping as for event types: positions in AllLocationTypes of
                // locations the selected event type offers.
                var availableAndAllLocationTypesAreSame =
                    AllLocationTypes.FindAll(locationTypeViewModelFromAllLocationTypes =>
                    {
                        return AvailableLocationTypes.Any(locationTypeViewModelFromAvailableLocationTypes =>
                        {
                            return
                                locationTypeViewModelFromAllLocationTypes == locationTypeViewModelFromAvailableLocationTypes;
                        });
                    });

                indexes = availableAndAllLocationTypesAreSame.ConvertAll(availableLocationTypeViewModel =>
                {
                    return AllLocationTypes.IndexOf(availableLocationTypeViewModel);
                });

                return indexes;
            }
        }

        public List<string> AllLocationTypes
        {
            get
            {
                var names = new List<string>();
                var locationMultipliers = new List<GetEventsPricingConfigResponse.LocationPriceMultiplier>();
                // Collects every location that any event type prices.
                _eventManager.EventPriceDefinition.event_types.ForEach(eventTypePrice =>
                {
                    locationMultipliers.AddRange(eventTypePrice.loc_multiplier);
                });

                // Distinct keeps the first-seen order, so the indexes computed above stay stable
                // while the definition is unchanged.
                names = locationMultipliers.ConvertAll(locationPriceMultiplier => locationPriceMultiplier.type)
                    .Distinct().ToList();

                return names;
            }
        }

        public List<string> AvailableLocationTypes
        {
            get
            {
                var names = new List<string>();
                // Locations depend only on the event type, which is why Init chooses the type
                // first.
                if (SelectedEventType == null)
                {
                    return names;
                }

                var locationPriceMultipliers = _eventManager.EventPriceDefinition.event_types
                    .Find(x => x.type == SelectedEventType).loc_multiplier;
                names = locationPriceMultipliers.Select(value => value.type).ToList();

                return names;
            }
        }

        /// <summary>
        /// The translation for the selected type is used as a format string, with the character's
        /// name as its {0} argument.
        /// </summary>
        public string DefaultEventName => string.Format(_localizationService.Translate("event_name_created_" + SelectedEventType),
            _characterStateService.CharacterStatsModel.Name);

        public EventMembersType SelectedEventMembersType
        {
            get { return _selectedEventMembersType; }
            // Like every setter below, this raises the change event even when the value is
            // unchanged.
            set
            {
                _selectedEventMembersType = value;
                EventCreateParametersChanged();
            }
        }

        public string SelectedEventType
        {
            get { return _selectedEventType; }
            set
            {
                _selectedEventType = value;
                EventCreateParametersChanged();
            }
        }

        public TimeSpan SelectedDuration
        {
            get { return _selectedDuration; }
            set
            {
                _selectedDuration = value;
                EventCreateParametersChanged();
            }
        }

        public int SelectedCapacity
        {
            get { return _selectedCapacity; }
            set
            {
                _selectedCapacity = value;
                EventCreateParametersChanged();
            }
        }

        public int SelectedRequiredLevel
        {
            get { return _selectedRequiredLevel; }
            set
            {
                _selectedRequiredLevel = value;
                EventCreateParametersChanged();
            }
        }

        public string SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                _selectedLocation = value;
                EventCreateParametersChanged();
            }
        }

        /// <summary>
        /// Resolves the display name through the location metadata, not from the pricing
        /// definition.
        /// </summary>
        public string SelectedLocationName => _locationService.GetLocationMetaData(SelectedLocation).Name;

        public void ShowEventsWindow()
        {
            _uiManager.ShowWindow<EventsView>();
            // Raised after the events window is shown, so listeners close this screen only once
            // the other window is up.
            CloseRequared();
        }

        public bool TryToCreateEvent()
        {
            // Only the empty string is rejected here; the name is compared exactly.
            if (SelectedEventName == string.Empty)
            {
                _contextMessageManager.ShowNeutral("dialog_title_event_name_unacceptable");
                return false;
            }

            // The required charisma depends on the selected event type and required level; see
            // GetStatsRequirements.
            if (_characterStateService.CharacterStatsModel.Charisma < GetStatsRequirements(ItemName.Charisma))
            {
                ShowContextMessage(ItemName.Charisma, GetStatsRequirements(ItemName.Charisma));
                return false;
            }

            // The signal carries the member type string and fires before the create request is
            // made.
            _triedToCreateEventSignal.Fire(SelectedEventMembersType.GetStringValue());
            // CoinsCost and BucksCost are recomputed here, so the prices sent match the current
            // selections.
            _eventManager.CreateEvent(new Services.Network.EventCreateData(SelectedEventName,
                SelectedEventMembersType.GetStringValue(), VipStringValue, SelectedEventType, (int)SelectedDuration.TotalMinutes,
                SelectedRequiredLevel, Boosted, SelectedLocation, CoinsCost, BucksCost, SelectedCapacity));
            return true;
        }

        public Sprite GetSpriteForLocatioTypeName(string locationTypeName)
        {
            var locationMetaData = _locationService.GetLocationMetaData(locationTypeName);
            Sprite sprite = _imageManager.GetSprite(ImageManager.SpriteType.LocationIcons, locationMetaData.IconName);
            return sprite;
        }

        public Sprite GetSpriteForEventType(string eventType)
        {
            // The sprite name is built from the type, so type "party" looks up "icon_party" among
            // the event icons.
            Sprite sprite = _imageManager.GetSprite(ImageManager.SpriteType.EventIcons, $"icon_{eventType}");
            return sprite;
        }

        private void Init()
        {
            // Backing fields are set directly so Init raises no change events.
            _boosted = false;
            if (RequiredLevels.Count != 0)
            {
                _selectedRequiredLevel = RequiredLevels[0];
            }

            if (EventMembersTypes.Count != 0)
            {
                _selectedEventMembersType = EventMembersTypes[0];
            }

            if (AvailableEventTypes.Count != 0)
            {
                _selectedEventType = AvailableEventTypes[0];
            }
            else
            {
                // With no location chosen yet, AvailableEventTypes is empty, so the first of all
                // event types is taken; First throws if the definition lists none.
                _selectedEventType = AllEventTypes.First();
            }

            if (Durations.Count != 0)
            {
                _selectedDuration = Durations[0];
            }

            if (AvailableLocationTypes.Count != 0)
            {
                _selectedLocation = AvailableLocationTypes[0];
            }
        }

        /// <summary>
        /// Nothing is released when the view closes.
        /// </summary>
        protected override void OnBeforeViewClosed()
        {
        }

        private int GetStatsRequirements(ItemName itemName)
        {
            int value = 0;
            if (SelectedEventType == null)
            {
                return value;
            }

            // Finds the restriction for the selected event type, then takes the last requirement
            // whose level does not exceed the required level. With tiers at 1, 10 and 20 listed in
            // that order, required level 15 picks tier 10.
            var stats = _eventManager.EventPriceDefinition.StatsRestrictions
                .Find(statsRestriction => statsRestriction.event_type == SelectedEventType)
                .requirements
                .FindLast(requirement => requirement.level <= SelectedRequiredLevel)
                .stats;
            switch (itemName)
            {
                case ItemName.Charisma:
                    value = stats.charisma;
                    break;
                // Only charisma has a requirement mapping; any other stat throws.
                default: throw new ArgumentOutOfRangeException();
            }

            return value;
        }

        private void ShowContextMessage(ItemName itemName, int amount)
        {
            // Maps the stat to its localization key. Any other stat leaves the key empty.
            string text = string.Empty;
            switch (itemName)
            {
                case ItemName.Charisma:
                    text = "notice_event_create_required_charisma";
                    break;
            }

            // The amount and stat are passed as message arguments alongside the key.
            _contextMessageManager.ShowNeutral(text, amount, itemName);
        }
    }
}
