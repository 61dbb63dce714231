/*
 * Tracks which items have a stat fly-in animation running and forwards stat changes with a flag
 * that says whether to show the change animated. Request signals add an item, finish signals
 * remove it, and AnimationEnded fires once none remain. Zenject calls OnPostInject after injection
 * to hook the gift card event and both signals. Init must be called separately before character
 * stat changes are forwarded.
 */
using System;
using System.Collections.Generic;
using Ui.Item;
using Utils;
using Zenject;

namespace Services
{
    public class StatsFlyInAnimationService
    {
        public event Action<ItemName, int, bool> PlayerCharacterStatsModelChanged = (a, b, c) => { };
        public event Action AnimationEnded = () => { };

        [Inject] private CharacterStateService _characterStateService;
        [Inject] private ViewedGiftCardsService _viewedGiftCardsService;

        [Inject] private StatsFlyInAnimationRequaredSignal _statsFlyInAnimationRequaredSignal;
        [Inject] private StatsFlyInAnimationFinishedSignal _statsFlyInAnimationFinishedSignal;

        /// <summary>
        /// An item listed here gets only its next change flagged true, because the entry is removed
        /// after that single use.
        /// </summary>
        public List<ItemName> ItemNamesAwaitingOfChangingWithAnimation = new List<ItemName>();

        /// <summary>
        /// Can hold the same item more than once, and each finish signal removes a single
        /// occurrence, so two requests need two finish signals before AnimationEnded.
        /// </summary>
        private List<ItemName> _currentlyAnimatedElements = new List<ItemName>();

        public bool AnimationInProgress => _currentlyAnimatedElements.Count > 0;


        [Inject]
        private void OnPostInject() 
        {
            _viewedGiftCardsService.UnviewedGiftCardsCountChanged += OnUnviewedGiftCardsCountChanged;

            _statsFlyInAnimationRequaredSignal += OnStatsFlyInAnimationRequaredSignal;
            _statsFlyInAnimationFinishedSignal += OnStatsFlyInAnimationFinishedSignal;
        }

        public void Init()
        {
             _characterStateService.CharacterStatsModel.CharacterStatChanged += OnCharacterStatChanged;
        }

        private void OnStatsFlyInAnimationRequaredSignal(StatsAnimationParameters statsAnimationParameters)
        {
            _currentlyAnimatedElements.Add(statsAnimationParameters.ItemName);
        }

        private void OnStatsFlyInAnimationFinishedSignal(ItemName itemName)
        {
            _currentlyAnimatedElements.Remove(itemName);

            if (_currentlyAnimatedElements.Count == 0)
            {
                AnimationEnded();
            }
        }

        /// <summary>
        /// A change in the unviewed gift card count is reported as a change of ItemName.Bundle.
        /// </summary>
        private void OnUnviewedGiftCardsCountChanged(int count)
        {
            OnCharacterStatChanged(ItemName.Bundle, count);
        }

        private void OnCharacterStatChanged(ItemName changedItemName, int count)
        {
            if (ItemNamesAwaitingOfChangingWithAnimation.Contains(changedItemName))
            {
                PlayerCharacterStatsModelChanged(changedItemName, count, true);
                ItemNamesAwaitingOfChangingWithAnimation.Remove(changedItemName);
            }
            else
            {
                PlayerCharacterStatsModelChanged(changedItemName, count, false);
            }
        }
    }
}
