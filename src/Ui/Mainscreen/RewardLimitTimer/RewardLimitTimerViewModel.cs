/*
 * Mirrors the service's CurrentLimit into its own Limit for the view and keeps NextUpdateTime as
 * now plus the service's SecondsToNextUpdate, refreshed on every change; the subscription made
 * after injection is removed when the view closes.
 */
using System;
using Ui.Base;
using Utils;

namespace Ui.Mainscreen.RewardLimitTimer
{
    public class RewardLimitTimerViewModel : AViewModel
    {
        public ObservedValue<int> Limit;

        private readonly RewardLimitService _rewardLimitService;

        public RewardLimitTimerViewModel(RewardLimitService rewardLimitService)
        {
            _rewardLimitService = rewardLimitService;
        }

        public bool IsFull => Limit.Value == _rewardLimitService.MaxLimit;
        public int MaxLimit => _rewardLimitService.MaxLimit;
        public DateTime NextUpdateTime { get; private set; }

        protected override void OnPostInject()
        {
            Limit = new ObservedValue<int>(_rewardLimitService.CurrentLimit.Value);
            NextUpdateTime = DateTime.Now.AddSeconds(_rewardLimitService.SecondsToNextUpdate);
            _rewardLimitService.CurrentLimit.Changed += LimitOnChanged;
        }

        private void LimitOnChanged(int newLimit)
        {
            // Updated before Limit so the view's Limit handler, which may start the timer, reads
            // the new time.
            NextUpdateTime = DateTime.Now.AddSeconds(_rewardLimitService.SecondsToNextUpdate);
            Limit.Value = newLimit;
        }

        protected override void OnBeforeViewClosed()
        {
            _rewardLimitService.CurrentLimit.Changed -= LimitOnChanged;
        }
    }
}
