/*
 * Relays two battle signals to the round panel: the show round result signal raises Show, and the
 * round finished signal raises Hide. The scores are read live from the player and bot dancers, so
 * they are whatever the dancers hold when Show is handled.
 */
using System;
using DanceBattle.Dancers;
using DanceBattle.Signals;
using Zenject;

namespace DanceBattle.Views
{
    /// <summary>
    /// The round's scores, shown when the round's result is due and hidden when the round is over.
    /// </summary>
    public class RoundFinishedViewModel : IRoundFinishedViewModel, IInitializable
    {
        [Inject] private PlayerDancer _playerDancer;
        [Inject] private BotDancer _botDancer;
        [Inject] private ShowRoundResultSignal _showRoundResultSignal;
        [Inject] private RoundFinishedSignal _roundFinishedSignal;

        /// <summary>
        /// Empty handlers allow raising these with no subscribers.
        /// </summary>
        public event Action Show = () => { };
        public event Action Hide = () => { };

        public int PlayerScore => _playerDancer.Scores;
        public int BotScore => _botDancer.Scores;

        /// <summary>
        /// The container calls this. Unsubscribe is the matching release, and the owner has to call
        /// it.
        /// </summary>
        public void Initialize()
        {
            _showRoundResultSignal.Listen(OnShowRoundResult);
            _roundFinishedSignal.Listen(OnRoundFinished);
        }

        public void Unsubscribe()
        {
            _showRoundResultSignal.Unlisten(OnShowRoundResult);
            _roundFinishedSignal.Unlisten(OnRoundFinished);
        }

        private void OnShowRoundResult()
        {
            Show();
        }

        private void OnRoundFinished()
        {
            Hide();
        }
    }
}
