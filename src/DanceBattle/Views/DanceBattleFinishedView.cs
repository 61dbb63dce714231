/*
 * Shows the battle's end screen from its view model. The panel is hidden after injection, then
 * filled and opened when the view model raises Show; the finish button calls the view model's
 * Finish.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace DanceBattle.Views
{
    /// <summary>
    /// The battle's result window: scores, the leader, the rating, and the button back to the city.
    /// </summary>
    public class DanceBattleFinishedView : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _playerScoreText;
        [SerializeField] private TextMeshProUGUI _botScoreText;
        [SerializeField] private TextMeshProUGUI _leaderText;
        [SerializeField] private TextMeshProUGUI _ratingText;
        [SerializeField] private Button _finishButton;

        private IDanceBattleFinishedViewModel _viewModel;

        /// <summary>
        /// The concrete view model is injected but kept through its interface. The button is wired
        /// here, once.
        /// </summary>
        [Inject]
        private void OnPostInject(DanceBattleFinishedViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.Show += OnShow;
            _finishButton.onClick.AddListener(_viewModel.Finish);
            _panel.SetActive(false);
        }

        private void OnShow()
        {
            _playerScoreText.text = _viewModel.PlayerScore.ToString();
            _botScoreText.text = _viewModel.BotScore.ToString();
            // Leader is an enum, so this shows its member name.
            _leaderText.text = _viewModel.Leader.ToString();
            _ratingText.text = _viewModel.Rating.ToString();
            _panel.SetActive(true);
        }

        /// <summary>
        /// Detaches from Show so that a later Show does not reach a destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            if (_viewModel != null)
            {
                _viewModel.Show -= OnShow;
            }
        }
    }
}
