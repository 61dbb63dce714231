/*
 * Holds a player's level, experience, currencies, charisma, dance rating and flags. It is seeded
 * from a server character state snapshot and then kept current by multiplayer push events. Each
 * handler except the rating one ignores events for other character ids. Each compares incoming
 * values with the stored ones and raises CharacterStatChanged per changed value before overwriting
 * them. It then raises CharacterDataUpdated. The dance rating is also mirrored into
 * CrossSceneCharacterDataProvider. Subscriptions start in the injected OnPostInject and end only
 * when the owner calls Unsubscribe.
 */
using System;
using Services.Network.Responses;
using Services.Stats;
using UnityEngine;
using Zenject;
using DanceBattle.Services;
using MultiplayerService = Services.Network.Responses.MultiplayerService;

namespace Map.Objects.Characters
{
    public class PlayerCharacterStatsModel : CharacterStatsModel
    {
        [Inject] private Services.Network.MultiplayerService _multiplayerService;
        [Inject] private StatService _stats;
        [Inject] private CrossSceneCharacterDataProvider _crossSceneCharacterDataProvider;

        private int _rating;
        public int Level { get; private set; }
        public int LevelProgress { get; private set; }
        public int Experience { get; private set; }
        public int NextLvlExp { get; private set; }
        public int Charisma { get; private set; }
        /// <summary>
        /// Unlike the other stats, Rating has a public setter.
        /// </summary>
        public int Rating { get; set; }
        public int Coins { get; private set; }
        public int Bucks { get; private set; }
        public int Recyclates { get; private set; }
        public bool IsPayer { get; private set; }
        public int DanceCount { get; private set; }

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action<PlayerCharacterStatsModel> CharacterDataUpdated = a => { };
        public event Action<Ui.Item.ItemName, int> CharacterStatChanged = (a, b) => { };
        public event Action<PlayerCharacterStatsModel> CharacterLevelChanged = a => { };

        public PlayerCharacterStatsModel(GetCharacterStateResponse.CharacterState rawState) : base(rawState)
        {
            Level = rawState.level.level;
            LevelProgress = rawState.level.progress;
            Experience = rawState.level.experience;
            NextLvlExp = rawState.level.next_lvl_exp;
            Charisma = rawState.stats.charisma;
            Rating = rawState.dance_rating;
            Coins = rawState.money.soft_currency;
            Bucks = rawState.money.hard_currency;
            Recyclates = rawState.money.recycles;
            IsPayer = rawState.is_payer;
            DanceCount = rawState.dance_count;
        }

        /// <summary>
        /// Runs after field injection and after the constructor, so Rating already holds the
        /// snapshot value when it is copied to the provider.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            Subscribe();
            _crossSceneCharacterDataProvider.InitialRating = Rating;
        }

        private void Subscribe()
        {
            _multiplayerService.CharacterStatsChanged += OnCharacterStatsChanged;
            _multiplayerService.CharacterCurrenciesChanged += OnCharacterCurrenciesChanged;
            _multiplayerService.CharacterExperienceChanged += OnCharacterExperienceChanged;
            _multiplayerService.CharacterLevelChanged += OnCharacterLevelChanged;
            _multiplayerService.DanceRatingChanged += MultiplayerServiceOnDanceRatingChanged;
        }

        public void Unsubscribe()
        {
            _multiplayerService.CharacterStatsChanged -= OnCharacterStatsChanged;
            _multiplayerService.CharacterCurrenciesChanged -= OnCharacterCurrenciesChanged;
            _multiplayerService.CharacterExperienceChanged -= OnCharacterExperienceChanged;
            _multiplayerService.CharacterLevelChanged -= OnCharacterLevelChanged;
            _multiplayerService.DanceRatingChanged -= MultiplayerServiceOnDanceRatingChanged;
        }

        /// <summary>
        /// Unlike the other handlers this has no cid check, so every rating event updates both this
        /// model and the provider.
        /// </summary>
        private void MultiplayerServiceOnDanceRatingChanged(
            MultiplayerService.DanceRatingChangedResponse danceRatingChangedResponse)
        {
            _crossSceneCharacterDataProvider.InitialRating = Rating = danceRatingChangedResponse.dance_rating;
        }

        private void OnCharacterStatsChanged(
            MultiplayerService.CharacterStatsChangedResponse response)
        {
            if (response.cid != Id)
            {
                return;
            }

            // Compared before the assignment below, so the event fires only on a real change and
            // carries the new value.
            if (Charisma != response.stats.charisma)
            {
                CharacterStatChanged(Ui.Item.ItemName.Charisma, response.stats.charisma);
            }

            Charisma = response.stats.charisma;

            CharacterDataUpdated(this);
        }

        private void OnCharacterCurrenciesChanged(
            MultiplayerService.CharacterCurrenciesChangedResponse response)
        {
            if (response.cid != Id)
            {
                return;
            }

            if (Coins != response.currency.soft_currency)
            {
                CharacterStatChanged(Ui.Item.ItemName.Coin, response.currency.soft_currency);
            }

            if (Bucks != response.currency.hard_currency)
            {
                CharacterStatChanged(Ui.Item.ItemName.Buck, response.currency.hard_currency);
            }

            if (Recyclates != response.currency.recycles)
            {
                CharacterStatChanged(Ui.Item.ItemName.Recyclate, response.currency.recycles);
            }

            // Deltas are taken before the fields are overwritten. For example, Coins 100 and
            // soft_currency 130 gives TrackSoftChange(30). The third call reports the recyclate
            // delta.
            _stats.TrackSoftChange(response.currency.soft_currency - Coins);
            _stats.TrackHardChange(response.currency.hard_currency - Bucks);
            _stats.TrackHardChange(response.currency.recycles - Recyclates);

            Coins = response.currency.soft_currency;
            Bucks = response.currency.hard_currency;
            Recyclates = response.currency.recycles;

            CharacterDataUpdated(this);
        }

        private void OnCharacterExperienceChanged(
            MultiplayerService.CharacterExperienceChangedResponse response)
        {
            if (response.cid != Id)
            {
                return;
            }

            // The fields below are assigned again unconditionally, so NextLvlExp and LevelProgress
            // update even when experience is unchanged.
            if (Experience != response.experience)
            {
                Experience = response.experience;
                NextLvlExp = response.next_lvl_exp;
                CharacterStatChanged(Ui.Item.ItemName.Experience, response.experience);
            }

            Experience = response.experience;
            NextLvlExp = response.next_lvl_exp;
            LevelProgress = response.progress;

            CharacterDataUpdated(this);
        }

        private void OnCharacterLevelChanged(
            MultiplayerService.CharacterLevelChangedResponse response)
        {
            if (response.cid != Id)
            {
                return;
            }

            // Experience is checked first and Level is compared with the old value, which is
            // assigned only further down. A level-up with new experience therefore raises
            // Experience and then Level.
            if (Experience != response.level.experience)
            {
                Experience = response.level.experience;
                NextLvlExp = response.level.next_lvl_exp;
                CharacterStatChanged(Ui.Item.ItemName.Experience, response.level.experience);
            }

            if (Level != response.level.level)
            {
                CharacterStatChanged(Ui.Item.ItemName.Level, response.level.level);
            }

            Experience = response.level.experience;
            NextLvlExp = response.level.next_lvl_exp;
            LevelProgress = response.level.progress;
            Level = response.level.level;

            // Called for every level event of this character, whether or not the level number
            // changed.
            _stats.TrackLevelUp(Level);

            CharacterDataUpdated(this);
            // Raised after CharacterDataUpdated, so data listeners see the new level first.
            CharacterLevelChanged(this);
        }
    }
}
