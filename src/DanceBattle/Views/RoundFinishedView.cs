/*
 * Shows the round's two scores in a panel that a view model opens and closes through its Show and
 * Hide events. The panel starts hidden after injection. The scores are read from the view model at
 * the moment Show fires.
 */
using TMPro;
using UnityEngine;
using Zenject;

namespace DanceBattle.Views
{
    /// <summary>
    /// The round's result panel: both scores while the view model says to show them.
    /// </summary>
    public class RoundFinishedView : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _playerScoreText;
        [SerializeField] private TextMeshProUGUI _botScoreText;

        private IRoundFinishedViewModel _roundFinishedViewModel;

        [Inject]
        private void OnPostInject(IRoundFinishedViewModel roundFinishedViewModel)
        {
            // Goes through the property so that the events get subscribed.
            RoundFinishedViewModel = roundFinishedViewModel;
            _panel.SetActive(false);
        }

        /// <summary>
        /// Swapping the view model moves the subscriptions to the new one.
        /// </summary>
        public IRoundFinishedViewModel RoundFinishedViewModel
        {
            get { return _roundFinishedViewModel; }
            // Value must not be null, because the new model is subscribed to right away.
            set
            {
                // Unsubscribing the old model stops it from still driving this panel after the
                // swap.
                if (_roundFinishedViewModel != null)
                {
                    _roundFinishedViewModel.Show -= OnShow;
                    _roundFinishedViewModel.Hide -= OnHide;
                }

                _roundFinishedViewModel = value;
                _roundFinishedViewModel.Show += OnShow;
                _roundFinishedViewModel.Hide += OnHide;
            }
        }

        private void OnShow()
        {
            _playerScoreText.text = _roundFinishedViewModel.PlayerScore.ToString();
            _botScoreText.text = _roundFinishedViewModel.BotScore.ToString();
            _panel.SetActive(true);
        }

        private void OnHide()
        {
            _panel.SetActive(false);
        }

        /// <summary>
        /// Detaches from whichever model is current, so its events stop calling into a destroyed
        /// view.
        /// </summary>
        private void OnDestroy()
        {
            if (_roundFinishedViewModel != null)
            {
                _roundFinishedViewModel.Show -= OnShow;
                _roundFinishedViewModel.Hide -= OnHide;
            }
        }
    }
}
