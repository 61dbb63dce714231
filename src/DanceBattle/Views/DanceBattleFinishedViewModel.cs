/*
 * Waits for the battle finished signal, stores the server's battle results, raises Show and then
 * fires the finish view shown signal. The player's score, rewards and rating come from those
 * results. The bot's score and the leader come from the stored round results. Finish stops
 * listening and hands over to the battle finisher with the splash screen service.
 */
using System;
using System.Linq;
using DanceBattle.DataRefreshers.Networking.Data;
using DanceBattle.RoundResults;
using DanceBattle.Signals;
using Services.Network.Responses.MultiplayerService;
using Ui.LoadingScreen;
using Zenject;
using static DanceBattle.RoundResults.RoundResultData;

namespace DanceBattle.Views
{
    /// <summary>
    /// The battle's result once the server has scored the last round: both scores, the leader, the
    /// rewards and the new rating; Finish goes back to the city.
    /// </summary>
    public class DanceBattleFinishedViewModel : IDanceBattleFinishedViewModel
    {
        [Inject] private RoundResultsDataStorage _roundResultsDataStorage;
        [Inject] private ISplashScreenService _splashScreenService;
        [Inject] private FinishViewShownSignal _finishViewShownSignal;
        private readonly DanceBattleFinishedSignal _danceBattleFinishedSignal;
        private BattleResultsData _battleResultsData;

        /// <summary>
        /// Subscribes in the constructor; the container fills the fields marked Inject after it.
        /// </summary>
        public DanceBattleFinishedViewModel(DanceBattleFinishedSignal danceBattleFinishedSignal)
        {
            _danceBattleFinishedSignal = danceBattleFinishedSignal;
            _danceBattleFinishedSignal.Listen(OnDanceBattleFinished);
        }

        public event Action Show = () => { };

        /// <summary>
        /// These read the stored results, so they hold values only once the finish signal has
        /// delivered them.
        /// </summary>
        public int PlayerScore => _battleResultsData.PlayerScore;
        /// <summary>
        /// Last needs at least one stored round.
        /// </summary>
        public int BotScore => _roundResultsDataStorage.RoundsData.Last().BotScore;
        public RoundWinnerType Leader => _roundResultsDataStorage.Leader;
        public CharacterLevelChangedResponse.Rewards Rewards => _battleResultsData.Rewards;
        public int Rating => _battleResultsData.Rating;

        public void Finish()
        {
            _danceBattleFinishedSignal.Unlisten(OnDanceBattleFinished);
            new DanceBattleFinisher(_splashScreenService).Finish();
        }

        /// <summary>
        /// Stored before Show so the view reads the new values.
        /// </summary>
        private void OnDanceBattleFinished(BattleResultsData battleResultsData)
        {
            _battleResultsData = battleResultsData;
            Show();
            _finishViewShownSignal.Fire();
        }
    }
}
