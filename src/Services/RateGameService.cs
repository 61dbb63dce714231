/*
 * Decides when to show the rate-game window. Init subscribes to tutorial completion and event end
 * and also checks once at once; each check shows the window only when the player has more than
 * three dances, the cooldown has passed and the game is not yet rated. Each showing stores the
 * incremented show count with the current time, and the cooldown grows with that count.
 */
using System;
using System.Collections.Generic;
using Services.Events;
using Services.Network.Responses;
using Services.Quests;
using Services.Tutorial;
using UnityEngine;
using Ui;
using Ui.RateGameWindow;
using Zenject;

namespace Services
{
    public class RateGameService
    {
        [Inject] private TutorialService _tutorialService;
        
        [Inject] private EventManager _eventManager;

        [Inject] private UiManager _uiManager;
        
        [Inject] private ViewedRateGameWindowService _viewedRateGameWindowService;
        
        [Inject] private GameRatingService _gameRatingService;
        [Inject] private CharacterStateService _playerCharacterStatsModel;

        /// <summary>
        /// Cooldown after the first showing; later showings add the step below times the show
        /// count.
        /// </summary>
        private const int DEFAULT_GAME_WINDOW_SHOWING_COOLDOWN_STEP_IN_HOURS = 24;
        private const int RATE_GAME_WINDOW_SHOWING_COOLDOWN_STEP_IN_HOURS = 8;

        public int Rating => _gameRatingService.Value;

        private bool IsRateGameWindowShowingCooldownPassed
        {
            get
            {
                bool result = false;
                int hours = 0;

                // Key is how many times the window was shown and Value is when it was last shown;
                // never shown means no wait.
                if (_viewedRateGameWindowService.Value.Key == 0)
                    return true;
                
                if (_viewedRateGameWindowService.Value.Key == 1)
                    hours = DEFAULT_GAME_WINDOW_SHOWING_COOLDOWN_STEP_IN_HOURS;
                
                // Example: after 2 showings the wait is 24 + 8 × 2 = 40 hours, after 3 it is 48;
                // after 1 it is 24.
                if (_viewedRateGameWindowService.Value.Key > 1)
                    hours = DEFAULT_GAME_WINDOW_SHOWING_COOLDOWN_STEP_IN_HOURS +
                                   RATE_GAME_WINDOW_SHOWING_COOLDOWN_STEP_IN_HOURS * _viewedRateGameWindowService.Value.Key;

                TimeSpan cooldown = TimeSpan.FromHours(hours);

                DateTime lastShowDateTime = _viewedRateGameWindowService.Value.Value;

                // Uses local time, the same clock UpdateViewedRateGameWindowCount stores.
                TimeSpan timePassedAfterLastShow = DateTime.Now.Subtract(lastShowDateTime);

                result = timePassedAfterLastShow > cooldown;

                return result;
            }
        }

        public void Init()
        {
            _tutorialService.TutorialComplited += TutorialServiceOnTutorialComplited;
            _eventManager.CurrentEventEnded += EventManagerOnCurrentEventEnded;
            // Checked once at start as well, so a player who already qualifies sees the window
            // without waiting for a tutorial or event.
            TryToShowRateGameWindow();
        }

        public void Rate(int rating)
        {
            _gameRatingService.Value = rating;
        }

        private void TutorialServiceOnTutorialComplited()
        {
            TryToShowRateGameWindow();
        }

        private void EventManagerOnCurrentEventEnded(Network.Responses.GetEventsResponse.Event @event)
        {
            TryToShowRateGameWindow();
        }

        private void TryToShowRateGameWindow()
        {
            // Needs more than 3 dances, so 4 is the first count that qualifies.
            if (_playerCharacterStatsModel.CharacterStatsModel.DanceCount > 3 && IsRateGameWindowShowingCooldownPassed && !_gameRatingService.IsGameWasRated)
            {
                _uiManager.Show<RateGameWindowView>(null);
                // Count and time are stored when the window is shown, whether or not the player
                // rates; this starts the next, longer cooldown.
                UpdateViewedRateGameWindowCount(_viewedRateGameWindowService.Value.Key+1);
            }
        }

        private void UpdateViewedRateGameWindowCount(int count)
        {
            _viewedRateGameWindowService.Value = new KeyValuePair<int, DateTime>(count, DateTime.Now);
        }
    }
}
