/*
 * Connects the signal layer to the animation view. An incoming StatsFlyInAnimationRequaredSignal
 * is re-raised as the AnimationRequared event. The view calls back to fire a per-icon signal
 * carrying that icon's share of the amount, and a per-request finished signal. The subscription
 * lasts from OnPostInject until OnBeforeViewClosed.
 */
using System;
using Services;
using Ui.Base;
using Ui.Item;
using Zenject;

namespace Ui.StatsAnimation
{
    public class StatsAnimationViewModel : AViewModel
    {
        /// <summary>
        /// Initialized with an empty delegate, so raising it needs no null check.
        /// </summary>
        public event Action<StatsAnimationParameters> AnimationRequared = delegate {  };

        [Inject]
        private StatsFlyInAnimationRequaredSignal _statsFlyInAnimationRequaredSignal;
        [Inject]
        private StatFlyInAnimationFinishedSignal _statFlyInAnimationFinishedSignal;
        [Inject]
        private StatsFlyInAnimationFinishedSignal _statsFlyInAnimationFinishedSignal;
        
        /// <summary>
        /// Splits statsCount evenly with integer division and gives the remainder to the last icon,
        /// so the shares add up to statsCount. Example: 10 stats over 3 icons gives 3, 3, and 3 +
        /// (10 - 9) = 4.
        /// </summary>
        private int GetItemsCountForAnimatedElement(int statsCount, int animatedElementsCount,
            int orderOfAnimatedElement)
        {
            var itemsCountForAnimatedElement = 1;
            itemsCountForAnimatedElement = statsCount / animatedElementsCount;
            if (animatedElementsCount == orderOfAnimatedElement + 1)
            {
                itemsCountForAnimatedElement += statsCount - (statsCount / animatedElementsCount * (animatedElementsCount));
            }

            return itemsCountForAnimatedElement;
        }

        public void PlayStatAmountChangedAnimation(StatsAnimationParameters statsAnimationParameters,
            int animatedElementsCount, int orderOfAnimatedElementBuffer)
        {
            _statFlyInAnimationFinishedSignal.Fire(statsAnimationParameters.ItemName,
                GetItemsCountForAnimatedElement(statsAnimationParameters.StatsCount, animatedElementsCount,
                    orderOfAnimatedElementBuffer));
        }

        public void FireStatsFlyInAnimationFinishedSignal(ItemName itemName)
        {
            _statsFlyInAnimationFinishedSignal.Fire(itemName);
        }
        protected override void OnPostInject()
        {
            _statsFlyInAnimationRequaredSignal += OnStatsFlyInAnimationRequaredSignal;
        }

        protected override void OnBeforeViewClosed()
        {
            _statsFlyInAnimationRequaredSignal -= OnStatsFlyInAnimationRequaredSignal;
        }

        private void OnStatsFlyInAnimationRequaredSignal(
            StatsAnimationParameters statsAnimationParameters)
        {
            AnimationRequared(statsAnimationParameters);
        }
    }
}
