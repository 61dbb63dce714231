/*
 * Tracks the number of unviewed gift cards, stores it in PlayerPrefs, and raises
 * UnviewedGiftCardsCountChanged after each change. After injection it loads the stored count, 0 if
 * there is none, and subscribes to the multiplayer service. A received bundle adds its Amount and
 * an opened bundle subtracts one. It unsubscribes when the main scene signals it is about to be
 * destroyed.
 */
using System;
using Network.Responses;
using Services.Network;
using Services.Network.Responses.MultiplayerService;
using Services.UserOptionsService;
using Zenject;

namespace Services
{
    public class ViewedGiftCardsService : ALocalOption<int>
    {
        [Inject] 
        private MultiplayerService _multiplayerService;
        [Inject] 
        private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
        
        /// <summary>
        /// Never assigned, so the default count is 0.
        /// </summary>
        private readonly int _default;
        public event Action<int> UnviewedGiftCardsCountChanged = delegate { };

        /// <summary>
        /// Assigning Value saves the count before handlers run. For example, a count of 3 plus a
        /// received bundle with Amount 2 stores and reports 5.
        /// </summary>
        public void UpdateUnviewedGiftCardsCount(int count)
        {
            Value = count;
            UnviewedGiftCardsCountChanged(Value);
        }
        
        public void MarkAllGiftCardsAsViewed()
        {
            Value = 0;
            UnviewedGiftCardsCountChanged(Value);
        }

        protected override void Apply(int value)
        {
        }

        protected override int Default => _default;
        
        [Inject]
        private void OnPostInject()
        {
            Init();
            Subscribe();
        }
        
        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.BundleOpened += OnBundleOpened;
            _multiplayerService.BundleReceived += OnBundleReceived;
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.BundleOpened -= OnBundleOpened;
            _multiplayerService.BundleReceived -= OnBundleReceived;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        private void OnBundleOpened(BundleOpeningResponse response)
        {
            // Each opened bundle lowers the count by one, never below zero.
            UpdateUnviewedGiftCardsCount(Math.Max(0, Value - 1));
        }

        private void OnBundleReceived(BundleReceivedResponse response)
        {
            UpdateUnviewedGiftCardsCount(Value + response.Amount);
        }
    }
}
