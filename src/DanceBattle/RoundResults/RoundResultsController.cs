/*
 * Feeds round signals into the shared result storage. Each StartSignal moves the current round on
 * by one. Each ShowRoundResultSignal records a result made from the player's and the bot's scores
 * at that moment. Both listeners are attached in the constructor, so the controller works as soon
 * as it is created.
 */
using DanceBattle.Dancers;
using DanceBattle.Signals;

namespace DanceBattle.RoundResults
{
    public class RoundResultsController
    {
        private readonly PlayerDancer _playerDancer;
        private readonly BotDancer _botDancer;
        private readonly StartSignal _startSignal;
        private readonly RoundResultsDataStorage _rondsResultsDataStorage;
        private readonly ShowRoundResultSignal _roundResultSignal;

        public RoundResultsController(PlayerDancer playerDancer, BotDancer botDancer, StartSignal startSignal, RoundResultsDataStorage rondsResultsDataStorage,
            ShowRoundResultSignal roundResultSignal)
        {
            _playerDancer = playerDancer;
            _botDancer = botDancer;
            _startSignal = startSignal;
            _rondsResultsDataStorage = rondsResultsDataStorage;
            _roundResultSignal = roundResultSignal;
            Subscribe();
        }

        private void Subscribe()
        {
            _roundResultSignal.Listen(RoundFinishedSignalListener);
            _startSignal.Listen(OnRoundStart);
        }


        private void OnRoundStart()
        {
            // The storage starts the counter at 0, so the first start makes it round 1.
            _rondsResultsDataStorage.CurrentRound.Value += 1;
        }


        private void RoundFinishedSignalListener()
        {
            // Scores are taken when the result signal fires. Points scored after that moment are
            // not part of this round's record.
            _rondsResultsDataStorage.AddRoundResult(new RoundResultData(_playerDancer.Scores, _botDancer.Scores));
        }
    }
}
